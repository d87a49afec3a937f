/*
 * Shows a user's pick results round by round, with a horizontal strip of round numbers above a
 * list of that round's matches. When the view is attached to a parent, it sets up the MainPage
 * header, loads the public app data, builds one label per round at quarter-screen spacing and
 * wires the arrow taps. When the scroll view reports a picked round, the round number is stored
 * and highlighted. A PickResult is then built from the round's matches and the user's personal
 * picks. A round whose end has passed goes to a history view; any other round, or an empty one,
 * goes to a current view. Personal data is synced from the service only once per instance, and
 * later rounds reuse the local copy.
 */
using Autofac;
using FFImageLoading.Forms;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.Constants;
using ElsaVel.UIModel;
using ElsaVel.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElsaVel.CustomUI;
using Image = Xamarin.Forms.Image;

namespace ElsaVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicksResult : ContentView
    {
        /// <summary>
        /// Set in OnParentSet from the nearest MainPage ancestor, then used to set that page's
        /// navigation bar.
        /// </summary>
        private MainPage _parent;
        private readonly IReachability _reachability;
        private readonly IRoundService _roundService;
        private readonly ITeamService _teamService;
        private readonly ISyncService _syncService;
        private readonly IUserService _userService;
        private readonly IMarginRangeService _marginRangeService;

        /// <summary>
        /// Loaded in OnParentSet before BindingRound runs. BindingRound and the right arrow both
        /// read MatchRounds.Count from it as the number of rounds.
        /// </summary>
        private AppModel _appData;
        /// <summary>
        /// The 1-based round last reported by the scroll view. The arrows step from it, and
        /// HighlightRoundNumber subtracts one from it to index the round labels.
        /// </summary>
        private int _roundNumber;
        /// <summary>
        /// Once true, InitPickResultModel takes personal data from GetPersonalAppData and no longer
        /// calls SyncPersonalAppData.
        /// </summary>
        private bool _isDataSynced;

        public PicksResult()
        {
            InitializeComponent();

            BindingContext = new BindableProperties();

            // The services are resolved inside a lifetime scope that ends when the using block
            // exits; only the resolved references are kept in the readonly fields.
            using (var scope = BusinessLogic.Setup.AppContainer.Container.BeginLifetimeScope())
            {
                // Dependency Injection
                _reachability = scope.Resolve<IReachability>();
                _roundService = scope.Resolve<IRoundService>();
                _teamService = scope.Resolve<ITeamService>();
                _syncService = scope.Resolve<ISyncService>();
                _userService = scope.Resolve<IUserService>();
                _marginRangeService = scope.Resolve<IMarginRangeService>();
            }
        }

        /// <summary>
        /// Runs both when the view is attached and when it is detached, so the spinner is shown
        /// first and hidden on both paths. _appData must be loaded before BindingRound, which reads
        /// the round count from it.
        /// </summary>
        protected override async void OnParentSet()
        {
            MessagingCenter.Send<object>(this, "ShowLoadingSpinner");

            base.OnParentSet();
            // A null Parent means the view was detached, so nothing is rebuilt.
            if (Parent == null)
            {
                MessagingCenter.Send<object>(this, "HideLoadingSpinner");
                return;
            }

            _parent = this.FindParentElement<MainPage>();
            _parent.SetNavigation(needBackBtn: false,
                HeaderBg: Color.White,
                ShortNameBg: Color.FromHex(Colors.MAINGREEN),
                ShortNameColor: Color.White,
                footer: MainPageFooter.Picks);

            _appData = _syncService.GetPublicAppData();
            await BindingRound();
            SetupEvents();

            MessagingCenter.Send<object>(this, "HideLoadingSpinner");
        }

        private void SetupEvents()
        {
            var leftArrowGesture = new TapGestureRecognizer();
            var rightArrowGesture = new TapGestureRecognizer();

            leftArrowGesture.Tapped += LeftImageGesture_Tapped;
            rightArrowGesture.Tapped += RightImageGesture_Tapped;

            ImageLeftArrow.GestureRecognizers.Add(leftArrowGesture);
            ImageRightArrow.GestureRecognizers.Add(rightArrowGesture);
        }

        private async void RightImageGesture_Tapped(object sender, EventArgs e)
        {
            // Stops at the last round: with 10 rounds, a tap while on round 10 does nothing.
            if (_roundNumber < _appData.MatchRounds.Count)
            {
                await ScrollWrapper.ScrollToAsync(_roundNumber + 1);
            }
        }

        private async void LeftImageGesture_Tapped(object sender, EventArgs e)
        {
            // Round numbers start at 1, so no scroll happens from the first round.
            if (_roundNumber > 1)
            {
                await ScrollWrapper.ScrollToAsync(_roundNumber - 1);
            }
        }

        /// <summary>
        /// Chooses the round the scroll view starts on, then lays out one numbered label per round
        /// inside RoundWrapper.
        /// </summary>
        private async Task BindingRound()
        {
            // Get current round
            var currentRound = _roundService.GetCurrentRound();
            var totalRound = _appData.MatchRounds.Count;

            // Setup horizontal scrollview
            var request = _roundService.GetEditMatch();
            // A pending edit-match request wins and is removed right after use, so its return
            // round applies only once. With no request, the current round's number is used, or 1
            // when there is no current round.
            if (request != null)
            {
                ScrollWrapper.DefaultRound = request.returnRoundNumber;
                _roundService.RemoveEditMatchRequest();
            }
            else
            {
                ScrollWrapper.DefaultRound = currentRound != null ? _roundService.GetRoundNumberById(currentRound.Id) : 1;
            }
            // The screen width is cast to int before dividing, so the division is integer
            // division; a 400-wide screen snaps every 100 units.
            ScrollWrapper.SnappingInterval = (int) App.ScreenWidth / 4;
            ScrollWrapper.InitializeScrollView();

            // Binding data
            RoundWrapper.WidthRequest = ((int)App.ScreenWidth / 4 * totalRound) + ((int)App.ScreenWidth / 4 * 3) + 20;

            for (int i = 0; i < totalRound; i++)
            {
                var calculatedWidth = 0d;
                // Label i sits half a screen in plus i quarter widths; on a 400-wide screen,
                // rounds 1, 2 and 3 start at x 200, 300 and 400. The i == 0 branch gives the same
                // value as the general formula.
                if (i == 0)
                {
                    calculatedWidth = (int)(App.ScreenWidth / 2);
                }
                else
                {
                    calculatedWidth = (int)App.ScreenWidth / 4 * i + (int)(App.ScreenWidth / 2);
                }

                // The text is the 1-based round number, which roundTapGesture_Tapped parses back
                // to choose the round to scroll to.
                var label = new Label
                {
                    Text = (i + 1).ToString(),
                    TextColor = Color.FromHex(Colors.DEEPGRAY),
                    FontSize = 16,
                    FontFamily = new Fonts().BrandonGrotesqueBold
                };

                var gesture = new TapGestureRecognizer();
                gesture.Tapped += roundTapGesture_Tapped;
                label.GestureRecognizers.Add(gesture);

                // Labels are added in round order, so Children[n - 1] is the label for round n.
                RoundWrapper.Children.Add(label, Constraint.Constant(calculatedWidth), yConstraint: null,
                    widthConstraint: Constraint.Constant(50),
                    heightConstraint: Constraint.Constant(50));
            }
        }

        private async void roundTapGesture_Tapped(object sender, EventArgs e)
        {
            // Reads the round number back from the tapped label's text; this relies on every
            // tapped sender being one of the number labels built in BindingRound.
            var number = Convert.ToInt16((sender as Label).Text);
            await ScrollWrapper.ScrollToAsync(number);
        }

        /// <summary>
        /// Picks the view for a round. A null round, or one with no matches, shows four placeholder
        /// matches in the current view.
        /// </summary>
        private async Task BindingMatches(MatchRound currentRound)
        {
            // When no round selected
            if (currentRound == null || !currentRound.Matches.Any())
            {
                var emptyPickResult = InitEmptyPickResultModel();

                BindCurrent(emptyPickResult.MatchList);

                return;
            }

            // Initialize view model
            DateTime roundStart, roundEnd;
            // Only roundEnd is used here; it decides between the history view and the current
            // view.
            _roundService.GetRoundRange(currentRound.Id, out roundStart, out roundEnd);

            var currentPickResult = await InitPickResultModel(currentRound);
            // A null result means the user was found logged out after the sync and the main page
            // was replaced, so nothing is bound.
            if (currentPickResult == null)
            {
                return;
            }

            // Display to screen
            if (DateTime.UtcNow > roundEnd)
            {
                // Only a round whose end is strictly in the past is shown as history.
                BindHistory(currentPickResult.MatchList);
            }
            else
            {
                BindCurrent(currentPickResult.MatchList);
            }
        }

        /// <summary>
        /// Each call builds a fresh view and replaces whatever PickResultWrapper held before, so
        /// only one result view is ever shown.
        /// </summary>
        private void BindCurrent(IEnumerable list)
        {
            var contentView = new PicksResultCurrent();
            contentView.SetListViewSource(list);

            PickResultWrapper.Children.Clear();
            PickResultWrapper.Children.Add(contentView);
        }

        private void BindHistory(IEnumerable list)
        {
            var contentView = new PicksResultHistory();
            contentView.SetListViewSource(list);

            PickResultWrapper.Children.Clear();
            PickResultWrapper.Children.Add(contentView);
        }

        /// <summary>
        /// Takes the picked round from the sending scroll view, stores it, highlights its label and
        /// loads that round's matches.
        /// </summary>
        private async void ScrollWrapper_OnOnPickedEventHandler(object sender, EventArgs e)
        {
            var view = (CustomScrollView) sender;
            _roundNumber = view.Round;

            RoundLabel.Text = "ROUND";

            HighlightRoundNumber(_roundNumber);
            var currentRound = _roundService.GetRoundByNumber(_roundNumber);
            await BindingMatches(currentRound);
        }

        /// <summary>
        /// First resets every label to gray, then colors the chosen one green. Every child is
        /// expected to be a Label, and roundNumber must be from 1 to the number of rounds.
        /// </summary>
        private void HighlightRoundNumber(int roundNumber)
        {
            foreach (var label in RoundWrapper.Children)
            {
                (label as Label).TextColor = Color.FromHex(Colors.DEEPGRAY);
            }

            (RoundWrapper.Children[roundNumber - 1] as Label).TextColor = Color.FromHex(Colors.MAINGREEN);
        }

        #region Initialization
        /// <summary>
        /// Builds four placeholder matches named "TEAM" in gray with an empty Id. Their colours are
        /// used as they are, without the '#' prefix added in InitPickResultModel.
        /// </summary>
        private PickResult InitEmptyPickResultModel()
        {
            var result = new PickResult
            {
                Id = "",
                PickEndDate = DateTime.UtcNow,
                MatchList = new List<PickResult.Match>()
            };

            for (int i = 0; i < 4; i++)
            {
                result.MatchList.Add(new PickResult.Match
                {
                    Team1 = new Team
                    {
                        Name = "TEAM",
                        Colour = Colors.DEEPGRAY
                    },
                    Team2 = new Team
                    {
                        Name = "TEAM",
                        Colour = Colors.DEEPGRAY
                    }
                });
            }
            return result;
        }

        private async Task<PickResult> InitPickResultModel(MatchRound currentRound)
        {
            DateTime roundStart, roundEnd;
            _roundService.GetRoundRange(currentRound.Id, out roundStart, out roundEnd);

            var personalData = _syncService.GetPersonalAppData();
            // The first round shown triggers a sync for that round's Id, and the login check
            // follows. If the user is no longer logged in, LoginPage replaces the main page and
            // null is returned.
            if (!_isDataSynced)
            {
                personalData = await _syncService.SyncPersonalAppData(currentRound.Id, false);

                if (!_userService.IsLogin())
                {
                    Application.Current.MainPage = new LoginPage();
                    return null;
                }
                _isDataSynced = true;
            }

            // The user's pick entry for this round may be missing; the ?. on the next lookup then
            // treats every match as unpicked.
            var currentRoundStatus = personalData.Data.RoundPicks
                .FirstOrDefault(s => s.RoundId == currentRound.Id);

            var result = new PickResult
            {
                Id = currentRound.Id,
                PickEndDate = currentRound?.PickEndDate ?? DateTime.UtcNow,
                MatchList = new List<PickResult.Match>()
            };

            // Each match maps to an unpicked or a picked entry. For ShowButton: strictly inside
            // the round window, the button shows only before PickEndDate; before the start or
            // after the end, it always shows. For example, a round that starts Monday, closes
            // picks Wednesday and ends Sunday hides the button on Thursday.
            result.MatchList = currentRound.Matches.Select((match, i) =>
            {
                var pick = currentRoundStatus?.Picks.FirstOrDefault(p => p.MatchId == match.Id);
                // No pick for this match: both margins read "DRAW", the score is "0", the win
                // label is a single space and the button reads "PICK".
                if (pick == null)
                {
                    return new PickResult.Match
                    {
                        Id = match.Id,
                        RoundNumber = _roundService.GetRoundNumberById(currentRound.Id),
                        IsPicked = false,
                        IsAutoPick = false,
                        IsTeam1Picked = false,
                        IsTeam2Picked = false,
                        Team1PickedMargin = "DRAW",
                        Team2PickedMargin = "DRAW",
                        Team1 = _teamService.GetTeamById(match.Team1),
                        Team2 = _teamService.GetTeamById(match.Team2),
                        Team1Score = match.Team1Score,
                        Team2Score = match.Team2Score,
                        ShowButton = DateTime.UtcNow > roundStart && DateTime.UtcNow < roundEnd ?
                                DateTime.UtcNow > roundStart && DateTime.UtcNow < currentRound.PickEndDate : true,
                        ButtonText = "PICK",
                        CaculatedScore = "0",
                        WinLabel = " "
                    };
                }

                // The picked side is found by comparing team ids. Only that side gets the margin
                // range name, and the other side gets "DRAW". WinLabel is "DRAW" when
                // CalculatedScore is "0"; otherwise it is the margin name, a space and the picked
                // team's name in upper case.
                return new PickResult.Match
                {
                    Id = match.Id,
                    RoundNumber = _roundService.GetRoundNumberById(currentRound.Id),
                    IsPicked = true,
                    IsAutoPick = pick.IsAutoPick,
                    IsTeam1Picked = match.Team1 == pick.TeamId,
                    IsTeam2Picked = match.Team2 == pick.TeamId,
                    Team1PickedMargin = match.Team1 == pick.TeamId ? _marginRangeService.GetMarginRangeName(pick.PointMargin, pick.IsAutoPick) : "DRAW",
                    Team2PickedMargin = match.Team2 == pick.TeamId ? _marginRangeService.GetMarginRangeName(pick.PointMargin, pick.IsAutoPick) : "DRAW",
                    Team1 = _teamService.GetTeamById(match.Team1),
                    Team2 = _teamService.GetTeamById(match.Team2),
                    Team1Score = match.Team1Score,
                    Team2Score = match.Team2Score,
                    ShowButton = DateTime.UtcNow > roundStart && DateTime.UtcNow < roundEnd ?
                                DateTime.UtcNow > roundStart && DateTime.UtcNow < currentRound.PickEndDate : true,
                    ButtonText = "EDIT",
                    CaculatedScore = pick.CalculatedScore,
                    WinLabel = pick.CalculatedScore == "0" ? "DRAW" : _marginRangeService.GetMarginRangeName(pick.PointMargin, pick.IsAutoPick) + " " + _teamService.GetTeamById(pick.TeamId).Name.ToUpper()
                };
            }).ToList();

            // Runs once over the finished list and puts a leading '#' on both team colour strings
            // of every match.
            foreach (var match in result.MatchList)
            {
                match.Team1.Colour = "#" + match.Team1.Colour;
                match.Team2.Colour = "#" + match.Team2.Colour;
            }
            return result;
        }
        #endregion
    }
}
