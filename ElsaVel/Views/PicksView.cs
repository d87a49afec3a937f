/*
 * Shows one match of a round as two coloured halves, lets the user tap a side, animates that side
 * to fill the screen and then reveals a margin slider whose confirmation saves the pick. Services
 * come from the Autofac container at construction. InitPage runs when the view gets a parent and
 * loads either the match being edited or the first unpicked match of the round. When only one
 * match is left unpicked and the round's custom question is unanswered, it shows the question's
 * two choices instead. Tapping a side sets _pickedTeamId. Confirming the slider saves the pick,
 * marks the match in the locally stored round status and opens the next view through the MainPage
 * parent.
 */
using System;
using System.Linq;
using Autofac;
using FFImageLoading;
using ElsaVel.BusinessLogic;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.BusinessLogic.Storage.Interfaces;
using ElsaVel.Constants;
using ElsaVel.CustomUI;
using ElsaVel.Utils;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ElsaVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicksView : ContentView
    {
        /// <summary>
        /// Filled from BoxViewFullScreen's size changes. _height is how far the unpicked half
        /// slides off screen in the tap animations.
        /// </summary>
        private double _width;
        private double _height;
        private double _angle = 0;
        /// <summary>
        /// Either the round passed to the constructor or the one loaded in InitPage; in edit mode
        /// it is replaced by the round that owns the edited match.
        /// </summary>
        private MatchRound _currentRound;
        private Match _match;
        private RoundStatus _roundStatus;
        /// <summary>
        /// Set to the match's Team1 or Team2 id by the tap handlers and sent to SavePick on slider
        /// confirmation.
        /// </summary>
        private int _pickedTeamId;
        private MainPage _parent;
        /// <summary>
        /// Holds the match's teams, or synthetic Team objects built from the custom question; their
        /// Colour hex strings drive the backgrounds and navigation colours.
        /// </summary>
        private Team team1;
        private Team team2;
        /// <summary>
        /// Set while a pick is being saved, so a second confirmation during the await returns at
        /// once.
        /// </summary>
        private bool _isMarginChanging;
        private readonly IReachability _reachability;
        private readonly IRoundService _roundService;
        private readonly ITeamService _teamService;
        private readonly ITrophyService _trophyService;
        private readonly ISyncService _syncService;
        private readonly IStorageProvider _storageProvider;
        private readonly IMarginRangeService _marginRangeService;
        /// <summary>
        /// True when the halves show the round's custom question; taps then save an answer instead
        /// of running the pick animation.
        /// </summary>
        private bool isHandleQuestion;

        /// <summary>
        /// Resolves each service from a lifetime scope and keeps it in a readonly field, then wires
        /// gesture and slider handlers.
        /// </summary>
        public PicksView()
        {
            InitializeComponent();
            BindingContext = new BindableProperties();
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = scope.Resolve<IReachability>();
                _roundService = scope.Resolve<IRoundService>();
                _teamService = scope.Resolve<ITeamService>();
                _trophyService = scope.Resolve<ITrophyService>();
                _syncService = scope.Resolve<ISyncService>();
                _storageProvider = scope.Resolve<IStorageProvider>();
                _marginRangeService = scope.Resolve<IMarginRangeService>();
            }

            SetupEvent();
        }

        /// <summary>
        /// Same as the default constructor, but seeds _currentRound so InitPage uses this round
        /// rather than asking the service for the current one; used to reopen the view for the next
        /// match.
        /// </summary>
        public PicksView(MatchRound round)
        {
            InitializeComponent();
            BindingContext = new BindableProperties();
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = scope.Resolve<IReachability>();
                _roundService = scope.Resolve<IRoundService>();
                _teamService = scope.Resolve<ITeamService>();
                _trophyService = scope.Resolve<ITrophyService>();
                _syncService = scope.Resolve<ISyncService>();
                _storageProvider = scope.Resolve<IStorageProvider>();
                _marginRangeService = scope.Resolve<IMarginRangeService>();
            }

            SetupEvent();
            _currentRound = round;
        }

        protected override void OnParentSet()
        {
	        base.OnParentSet();

	        // Runs on every parent change; InitPage itself returns at once when the view is being
	        // detached and Parent is null.
	        InitPage();
        }

        public void InitPage()
        {
	        if (Parent == null)
		        return;

	        // The enclosing MainPage, used below for navigation colours and for opening the next
	        // view.
	        _parent = this.FindParentElement<MainPage>();
            
	        var data = _syncService.GetPublicAppData();
	        // Builds margin labels from three thresholds: with ScoreRange1=12, ScoreRange2=24,
	        // ScoreRange3=36 they read "1-12", "13-24", "25-36" and "37+". LabelFirstMargin is not
	        // set here.
	        LabelSecondMargin.Text = $"1-{data.ScoreRange1}";
	        LabelThirdMargin.Text = $"{data.ScoreRange1 + 1}-{data.ScoreRange2}";
	        LabelFourMargin.Text = $"{data.ScoreRange2 + 1}-{data.ScoreRange3}";
	        LabelFifthMargin.Text = $"{data.ScoreRange3 + 1}+";

	        if (_currentRound == null)
            {
                _currentRound = _roundService.GetCurrentRound();
            }
	        // A pending edit match takes precedence over the round's progress.
	        var editMatch = _roundService.GetEditMatch();
			// Edit selection of current round
            if (editMatch != null)
            {
                _match = editMatch.Match;
                var roundId = _roundService.GetRoundIdByMatchId(_match.Id);
                // In edit mode the round and its local status are those of the round containing
                // the edited match, not the current round.
                _currentRound = _roundService.GetRoundByMatchId(_match.Id);
                _roundStatus = _roundService.GetLocalRoundStatus(roundId);

                LabelRound.Text = $"ROUND {_roundService.GetRoundNumberById(roundId)}";
            }
            else // Choose first remaining match of current round
            {
                // With no current round and no edit match, nothing is loaded and the view stays as
                // laid out.
                if (_currentRound == null)
                    return;
                _roundStatus = _roundService.GetLocalRoundStatus(_currentRound.Id);

                // Takes the first match status not yet picked. If that id is not among the round's
                // matches, the status is re-initialised and the lookup repeated.
                var matchId = _roundStatus.MatchStatuses.First(m => !m.IsPicked).Id;
                _match = _currentRound.Matches.FirstOrDefault(m => m.Id == matchId);
                if (_match == null)
                {
                    _roundStatus = _roundService.InitRoundStatus(_currentRound.Id);
                    matchId = _roundStatus.MatchStatuses.First(m => !m.IsPicked).Id;
                    _match = _currentRound.Matches.FirstOrDefault(m => m.Id == matchId);
                }

                LabelRound.Text = $"ROUND {_roundService.GetRoundNumberById(_currentRound.Id)}";
            }
	        // Question mode needs three things: the match belongs to _currentRound, exactly one
	        // match is still unpicked, and the question is not yet answered.
	        if (_currentRound.Matches.Any(m => m.Id == _match.Id))
	        {
		        if (_roundStatus.MatchStatuses.Count(m => !m.IsPicked) == 1 && !_roundStatus.IsQuestionPicked)
		        {
			        isHandleQuestion = true;
		        }
	        }
            team1 = _teamService.GetTeamById(_match.Team1);
            team2 = _teamService.GetTeamById(_match.Team2);
	        if (isHandleQuestion)
	        {
		        // The question's choices are wrapped as Team objects so the colour and image code
		        // below treats them like teams; a null choice name becomes an empty string.
		        team1 = new Team
		        {
			        Name = _currentRound.ZallanexQuestionChoice1 ?? "",
					TitleImagePathOnDevice = _currentRound.ZallanexQuestionChoice1OnDevice,
			        Colour = Colors.CUSTOM_QUESTION_COLOUR_TOP
		        };
		        team2 = new Team
		        {
			        Name = _currentRound.ZallanexQuestionChoice2 ?? "",
					TitleImagePathOnDevice = _currentRound.ZallanexQuestionChoice2OnDevice,
					Colour = Colors.CUSTOM_QUESTION_COLOUR_BOTTOM
		        };
		        LabelRound.Text = _currentRound.ZallanexQuestion;
	        }

            // Navigation is coloured from the top side here; the tap handlers later call
            // SetNavigation with true and the tapped side's colour.
            _parent.SetNavigation(false, Color.FromHex(team1.Colour), Color.White, Color.FromHex(team1.Colour),
                MainPageFooter.Picks);

			ViewTop.BackgroundColor = Color.FromHex(team1.Colour);
            ViewBottom.BackgroundColor = Color.FromHex(team2.Colour);

            // Title image paths are turned into full local paths by the storage provider.
            TeamNameTop.Source = _storageProvider.GetPersonalPath(team1.TitleImagePathOnDevice);
			
            TeamNameBottom.Source = _storageProvider.GetPersonalPath(team2.TitleImagePathOnDevice);
        }

        /// <summary>
        /// Called once from each constructor. Each recognizer is attached to both a colour half and
        /// its name image, so tapping either selects that side.
        /// </summary>
        private void SetupEvent()
        {
            BoxViewFullScreen.SizeChanged += BoxViewFullScreen_SizeChanged;

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, args) =>
            {
                // Reads team1 at tap time, so it relies on InitPage having already run. A fresh
                // PicksView for the same round is passed to SetNavigation.
                var color = Color.FromHex(team1.Colour);
                
                _parent.SetNavigation(true, color, Color.White, color, MainPageFooter.Picks, new PicksView(_currentRound));
	            PanContainer.SliderButtonColor = color;
                ViewTop_Clicked();
            };

            var tapBottom = new TapGestureRecognizer();
            tapBottom.Tapped += (sender, args) =>
            {
                var color = Color.FromHex(team2.Colour);
                
                _parent.SetNavigation(true, color, Color.White, color, MainPageFooter.Picks, new PicksView(_currentRound));
	            PanContainer.SliderButtonColor = color;
                ViewBottom_Clicked();
            };
            ViewTop.GestureRecognizers.Add(tap);
            ViewBottom.GestureRecognizers.Add(tapBottom);

            TeamNameTop.GestureRecognizers.Add(tap);
            TeamNameBottom.GestureRecognizers.Add(tapBottom);

			PanContainer.OnMarginChanged += PanContainer_OnMarginChanged;
            PanContainer.OnSliderConfirmed += PanContainer_OnSliderConfirmed;
        }

        /// <summary>
        /// Saves the pick: guard against re-entry, clear the private sync date, check connectivity,
        /// send the match, team and margin range, then choose the next view. The branch depends on
        /// whether an edit match is pending.
        /// </summary>
        private async void PanContainer_OnSliderConfirmed(object sender, EventArgs e)
        {
            if(_isMarginChanging)
                return;

	        // This runs before the connectivity check, so the sync date is cleared even when the
	        // offline alert is shown.
	        await _syncService.ClearLastSyncDate(FeedTypes.Private);
			if (!_reachability.IsHostReachable())
			{
				await Application.Current.MainPage.DisplayAlert("Oops...","Unable to connect to the internet. Please check that wifi or mobile data is enabled.","OK");
				return;
			}
			_isMarginChanging = true;
	        var range = PanContainer.CurrentMarginRange;

	        var result = await _roundService.SavePick(_match.Id, _pickedTeamId, range);

	        // Edit mode is re-checked after the save rather than taken from InitPage.
	        if (_roundService.GetEditMatch() != null)
	        {
		        if (result.Success)
		        {
			        // On success the match is marked picked locally and the round status saved
			        // before deciding what to show next.
			        _roundStatus.MatchStatuses.First(lv => lv.Id == _match.Id).IsPicked = true;
			        _roundService.SaveRoundStatus(_roundStatus);

			        var personal = _syncService.GetPersonalAppData();
			        // The finish view opens only once per round: IsFinishPagePopped is set and
			        // saved with IsPicked before FinishView opens.
			        if (_roundStatus.MatchStatuses.All(m => m.IsPicked) && !_roundStatus.IsFinishPagePopped)
			        {
				        _roundStatus.IsPicked = true;
				        _roundStatus.IsFinishPagePopped = true;
				        _roundService.SaveRoundStatus(_roundStatus);

				        GoogleAnalytics.Current.Tracker.SendView($"{personal?.Data?.Player?.Email}-{_roundStatus.Id}-Finished");
				        _parent.OpenView(new FinishView());
				        return;
			        }
			        else
			        {
				        // Otherwise any unopened trophy is shown first, with PicksResult as the
				        // view that follows it.
				        var resultTrophyModel = await _trophyService.CheckUnopenedTrophy();

				        if (resultTrophyModel != TrophyType.Empty)
				        {
					        GoogleAnalytics.Current.Tracker.SendView($"{personal?.Data?.Player?.Email}{resultTrophyModel.ToString()}-Trophy");
					        _parent.OpenView(new TrophyView(resultTrophyModel, new PicksResult()));
				        }
				        else
				        {
					        _parent.OpenView(new PicksResult());
				        }
			        }
		        }
		        else
		        {
			        // Every unsuccessful result is reported with this same message, whatever its
			        // cause.
			        await Application.Current.MainPage.DisplayAlert("Oops...", "You are already logged in on another device, please log out of the other device to resume playing on this device", "OK");
		        }
	        }
	        else
	        {
		        if (result.Success)
		        {
			        // By default the next view is a fresh PicksView for the same round, whose
			        // InitPage picks the next unpicked match.
			        View page = new PicksView(_currentRound);
			        _roundStatus.MatchStatuses.First(lv => lv.Id == _match.Id).IsPicked = true;
			        _roundService.SaveRoundStatus(_roundStatus);

			        var personal = _syncService.GetPersonalAppData();
			        if (_roundStatus.MatchStatuses.All(m => m.IsPicked) && !_roundStatus.IsFinishPagePopped)
			        {
				        _roundStatus.IsPicked = true;
				        _roundStatus.IsFinishPagePopped = true;
				        _roundService.SaveRoundStatus(_roundStatus);
						GoogleAnalytics.Current.Tracker.SendView($"{personal?.Data?.Player?.Email}-{_roundStatus.Id}-Finished");
						// When the round is complete, the round's first match is stored through
						// SaveEditMatch along with the round number, and the next view becomes
						// FinishView.
						await _roundService.SaveEditMatch(_currentRound.Matches.First(), _roundService.GetRoundNumberById(_currentRound.Id));
				        page = new FinishView();
			        }
			        // Unlike the edit branch, the trophy check also runs after finishing, so a
			        // TrophyView can wrap either FinishView or the next PicksView.
			        var resultTrophyModel = await _trophyService.CheckUnopenedTrophy();

			        if (resultTrophyModel != TrophyType.Empty)
			        {
				        GoogleAnalytics.Current.Tracker.SendView($"{personal?.Data?.Player?.Email}{resultTrophyModel.ToString()}-Trophy");
				        _parent.OpenView(new TrophyView(resultTrophyModel, page));
			        }
			        else
			        {
				        _parent.OpenView(page);
			        }
		        }
		        else
		        {
			        await Application.Current.MainPage.DisplayAlert("Oops...", "You are already logged in on another device, please log out of the other device to resume playing on this device", "OK");
		        }
			}
	        _isMarginChanging = false;
		}
        private void PanContainer_OnMarginChanged(object sender, EventArgs e)
        {
	        RangeChanged(PanContainer.CurrentMarginRange);
        }

        /// <summary>
        /// LabelPoints shows the range's name. Subtracting the enums gives the offset from
        /// MarginLeft1, which picks the label and symbol pair at full opacity while the rest are
        /// dimmed to 0.4. For example, MarginLeft1 + 2 highlights LabelThirdMargin. An offset
        /// outside 0 to 4 highlights none.
        /// </summary>
        private void RangeChanged(MarginRange range)
        {
            LabelPoints.Text = _marginRangeService.GetMarginRangeName(range, false);
            var labels = new[] { LabelFirstMargin, LabelSecondMargin, LabelThirdMargin, LabelFourMargin, LabelFifthMargin };
            var symbols = new[] { LabelFirstMarginSymbol, LabelSecondMarginSymbol, LabelThirdMarginSymbol, LabelFourMarginSymbol, LabelFifthMarginSymbol };
            for (var i = 0; i < labels.Length; i++)
                labels[i].Opacity = symbols[i].Opacity = i == range - MarginRange.MarginLeft1 ? 1 : 0.4;
        }

        private void BoxViewFullScreen_SizeChanged(object sender, EventArgs e)
        {
            _width = BoxViewFullScreen.Width;
            _height = BoxViewFullScreen.Height;
        }

        #region Animation

        /// <summary>
        /// In question mode this sends answer 1 for the round and, on success, marks the question
        /// answered and reopens the view. A failed save opens nothing.
        /// </summary>
        private async void ViewTop_Clicked()
        {
			if(isHandleQuestion)
			{
				if (!_reachability.IsHostReachable())
				{
					await Application.Current.MainPage.DisplayAlert("Oops...","Unable to connect to the internet. Please check that wifi or mobile data is enabled.","OK");
					return;
				}
				var result = await _roundService.SaveCustomAnswer(_currentRound.Id, 1);
				if (result.Success)
				{
					_roundStatus.IsQuestionPicked = true;
					_roundService.SaveRoundStatus(_roundStatus );
					_parent.OpenView(new PicksView(_currentRound));
				}
				return;
			}
	        // The full-screen box takes the tapped side's colour so the enlarged half blends into
	        // it.
	        BoxViewFullScreen.BackgroundColor = ViewTop.BackgroundColor;

            // A 500 ms parent animation at a 16 ms rate. Over the first 0.7 (350 ms) the top half
            // scales to 3, the bottom slides down by _height, and the round label, vs label and
            // bottom name fade out. In the last 150 ms the top name shrinks to 0.28 and moves up
            // 75 units.
            var animation = new Animation();

            var scaleTopAnimation = new Animation(v => ViewTop.Scale = v, ViewTop.Scale, 3);
            var translationYBottomAnimation = new Animation(v => ViewBottom.TranslationY = v, ViewBottom.TranslationY, _height);
            var opacityTeamNameBottomAnimation = new Animation(v => TeamNameBottom.Opacity = v, 1, 0);

            var scaleLabelAnimation = new Animation(v => TeamNameTop.Scale = v, TeamNameTop.Scale, LabelTopAnimationScale);
            var translationYLabelAnimation = new Animation(v => TeamNameTop.TranslationY = v, TeamNameTop.TranslationY, LabelTopAnimationTranslationY);
            var opacityLabelRoundAnimation = new Animation(v => LabelRound.Opacity = v, 1, 0);
            var opacityLabelVsAnimation = new Animation(v => LabelVs.Opacity = v, 1, 0);

            animation.Add(0, 0.7, scaleTopAnimation);
            animation.Add(0, 0.7, translationYBottomAnimation);
            animation.Add(0, 0.7, opacityLabelRoundAnimation);
            animation.Add(0, 0.7, opacityTeamNameBottomAnimation);

            animation.Add(0.7, 1, scaleLabelAnimation);
            animation.Add(0.7, 1, translationYLabelAnimation);
            animation.Add(0, 0.7, opacityLabelVsAnimation);

            // SetupTeamA runs when the animation finishes and swaps in the margin-picking layout.
            animation.Commit(this, "ChildAnimations", 16, 500, null, (v, c) =>
            {
                SetupTeamA();
            });

            // Set as soon as the animation is committed, without waiting for it to finish.
            _pickedTeamId = _match.Team1;
        }
        /// <summary>
        /// Mirror of ViewTop_Clicked. It sends answer 2 in question mode; otherwise the top half
        /// slides up by _height and the bottom name scales to 0 in the last segment.
        /// </summary>
        private async void ViewBottom_Clicked()
        {
			if(isHandleQuestion)
			{
				if (!_reachability.IsHostReachable())
				{
					await Application.Current.MainPage.DisplayAlert("Oops...","Unable to connect to the internet. Please check that wifi or mobile data is enabled.","OK");
					return;
				}
				var result = await _roundService.SaveCustomAnswer(_currentRound.Id, 2);
				if (result.Success)
				{
					_roundStatus.IsQuestionPicked = true;
					_roundService.SaveRoundStatus(_roundStatus);
					_parent.OpenView(new PicksView(_currentRound));
				}
				return;
			}

			BoxViewFullScreen.BackgroundColor = ViewBottom.BackgroundColor;

            var animation = new Animation();

            var scaleBottomAnimation = new Animation(v => ViewBottom.Scale = v, ViewBottom.Scale, 3);
            var translationYTopAnimation = new Animation(v => ViewTop.TranslationY = v, ViewTop.TranslationY, _height * -1);
            var opacityTeamNameTopAnimation = new Animation(v => TeamNameTop.Opacity = v, 1, 0);

            var scaleLabelAnimation = new Animation(v => TeamNameBottom.Scale = v, TeamNameBottom.Scale, 0);
            var opacityLabelRoundAnimation = new Animation(v => LabelRound.Opacity = v, 1, 0);
            var opacityLabelVsAnimation = new Animation(v => LabelVs.Opacity = v, 1, 0);

            animation.Add(0, 0.7, scaleBottomAnimation);
            animation.Add(0, 0.7, translationYTopAnimation);
            animation.Add(0, 0.7, opacityLabelRoundAnimation);
            animation.Add(0, 0.7, opacityTeamNameTopAnimation);

            animation.Add(0.7, 1, scaleLabelAnimation);
            animation.Add(0, 0.7, opacityLabelVsAnimation);

            animation.Commit(this, "ChildAnimations", 16, 500, null, (v, c) => { SetupTeamB(); });

            _pickedTeamId = _match.Team2;
        }

        /// <summary>
        /// Final offset and scale of the top team name in ViewTop_Clicked's last animation segment.
        /// </summary>
        public const double LabelTopAnimationTranslationY = -75;
        public const double LabelTopAnimationScale = 0.28;

        /// <summary>
        /// Hides both halves, the round and vs labels, the bottom team name and PatchViewTop, and
        /// shows the points label, description and margin picker. The top team name stays visible.
        /// </summary>
        private void SetupTeamA()
        {
            ViewTop.IsVisible = false;
            ViewBottom.IsVisible = false;

            LabelRound.IsVisible = false;
            LabelVs.IsVisible = false;

            LabelPoints.IsVisible = true;
            LabelDescription.IsVisible = true;

            TeamNameBottom.IsVisible = false;
            PatchViewTop.IsVisible = false;

            MarginPickWrapper.IsVisible = true;
        }

        /// <summary>
        /// Same layout as SetupTeamA except that it hides the top team name, leaving the bottom
        /// name as the animation left it.
        /// </summary>
        private void SetupTeamB()
        {
            ViewTop.IsVisible = false;
            ViewBottom.IsVisible = false;

            LabelRound.IsVisible = false;
            LabelVs.IsVisible = false;

            LabelPoints.IsVisible = true;
            LabelDescription.IsVisible = true;

            TeamNameTop.IsVisible = false;
            PatchViewTop.IsVisible = false;

            MarginPickWrapper.IsVisible = true;
        }
        #endregion
    }
}
