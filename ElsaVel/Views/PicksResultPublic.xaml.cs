/*
 * Shows a read-only public view of match results one round at a time, with a horizontally
 * scrolling strip of round numbers above the result area. When the page gets a parent, it loads
 * the public app data, builds one tappable label per round, picks the starting round and fills the
 * result area with the current round's matches. The arrow and label taps scroll the strip. When
 * the strip reports a picked round, the handler stores that round, highlights its label and
 * rebuilds the result list for it. A missing round, or one with no matches, shows four grey
 * placeholder rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.Constants;
using ElsaVel.UIModel;
using Xamarin.Forms;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.CustomUI;
using Xamarin.Forms.Xaml;

namespace ElsaVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicksResultPublic
	{
        private readonly IReachability _reachability;
        private readonly IRoundService _roundService;
        private readonly ITeamService _teamService;
        private readonly ISyncService _syncService;
        /// <summary>
        /// Set in OnParentSet; the arrow handlers and BindingRound read MatchRounds.Count from it.
        /// </summary>
        private AppModel _appData;
        /// <summary>
        /// One-based round last reported by the scroll strip. It stays 0 until the first pick
        /// event, so until then the left arrow does nothing and the right arrow scrolls to round 1.
        /// </summary>
        private int _roundNumber;

		public PicksResultPublic ()
		{
			InitializeComponent ();
            BindingContext = new BindableProperties();
            // Each service is resolved once per page and kept in a field for the page's lifetime.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = scope.Resolve<IReachability>();
                _roundService = scope.Resolve<IRoundService>();
                _teamService = scope.Resolve<ITeamService>();
                _syncService = scope.Resolve<ISyncService>();
            }
		}

        protected override async void OnParentSet()
        {
            base.OnParentSet();

            // OnParentSet also fires when the page is detached and Parent becomes null, so loading
            // is skipped in that case.
            if (Parent == null)
            {
                return;
            }

            // Must run before BindingRound, which reads the round count from this data.
            _appData = _syncService.GetPublicAppData();

            BindingRound();

            var currentRound = _roundService.GetCurrentRound();

            await BindingMatches(currentRound);

            SetupEvents();
        }

        private void SetupEvents()
        {
            var tapLeftArrowGestureRecognizer = new TapGestureRecognizer();
            var tapRightGestureRecognizer = new TapGestureRecognizer();

            tapLeftArrowGestureRecognizer.Tapped += LeftImageGesture_Tapped;
            tapRightGestureRecognizer.Tapped += RightImageGesture_Tapped;

            ImageLeftArrow.GestureRecognizers.Add(tapLeftArrowGestureRecognizer);
            ImageRightArrow.GestureRecognizers.Add(tapRightGestureRecognizer);
        }

        async void RightImageGesture_Tapped(object sender, EventArgs e)
        {
            // Scrolls only if a later round exists; with 5 rounds, a tap while on round 5 does
            // nothing.
            if (_roundNumber < _appData.MatchRounds.Count)
            {
                await ScrollWrapper.ScrollToAsync(_roundNumber + 1);
            }
        }

        async void LeftImageGesture_Tapped(object sender, EventArgs e)
        {
            // Rounds are one-based, so round 1 has no earlier round to scroll to.
            if (_roundNumber > 1)
            {
                await ScrollWrapper.ScrollToAsync(_roundNumber - 1);
            }
        }

        private void BindingRound()
        {
            var currentRound = _roundService.GetCurrentRound();
            var roundCount = _appData.MatchRounds.Count;
            var editMatch = _roundService.GetEditMatch();

            // Binding default round
            if (editMatch != null)
            {
                // A pending edit-match request wins over the current round. It is removed once
                // used, so the next load falls back to the current round.
                ScrollWrapper.DefaultRound = editMatch.returnRoundNumber;

                _roundService.RemoveEditMatchRequest();
            }
            else
            {
                // With no current round, the strip starts at round 1.
                ScrollWrapper.DefaultRound = currentRound != null ? _roundService.GetRoundNumberById(currentRound.Id) : 1;
            }

            // Binding rounds components
            ScrollWrapper.SnappingInterval = (int) App.ScreenWidth / 4;
            ScrollWrapper.InitializeScrollView();

            // The strip holds one quarter-width slot per round plus three spare quarters. For
            // example, a 400-wide screen with 10 rounds gives 100 * 10 + 100 * 3 = 1300.
            RoundWrapper.WidthRequest = ((int) App.ScreenWidth / 4 * roundCount) + ((int) App.ScreenWidth/4 * 3);

            for (var i = 0; i < roundCount; i++)
            {
                double x = 0;

                // The first label sits at half the screen width, and label i sits i quarters
                // further right. On a 400-wide screen, label 0 lands at 200 and label 3 at 300 +
                // 200 = 500. The width is truncated to int before dividing by 4, so a 375-wide
                // screen steps by 93.
                if (i == 0)
                {
                    x = ((int) (App.ScreenWidth/2));
                }
                else
                {
                    x = ((int)App.ScreenWidth / 4 * i) + ((int)(App.ScreenWidth / 2));
                }

                var round = new Label()
                {
                    Text = (i + 1).ToString(),
                    TextColor = Color.FromHex(Colors.DEEPGRAY),
                    FontSize = 16,
                    FontFamily = new Fonts().BrandonGrotesqueBold
                };
                var tapGestureRecognizer = new TapGestureRecognizer();

                tapGestureRecognizer.Tapped += roundTapGesture_Tapped;
                round.GestureRecognizers.Add(tapGestureRecognizer);

                // Places the label at the computed x with a fixed 50 by 50 size and no y
                // constraint.
                RoundWrapper.Children.Add(round,
                    Constraint.Constant(x),
                    null,
                    Constraint.Constant(50),
                    Constraint.Constant(50));
            }
        }

        private async void roundTapGesture_Tapped(object sender, EventArgs e)
        {
            // The label text is the one-based round number written in BindingRound, parsed back to
            // pick the scroll target.
            var roundNumber = Convert.ToInt16((sender as Label).Text);

            await ScrollWrapper.ScrollToAsync(roundNumber);
        }

        private async Task BindingMatches(MatchRound currentRound)
        {
            // A null round or an empty match list falls back to placeholder rows instead of
            // reading Matches further.
            if (currentRound == null || !currentRound.Matches.Any())
            {
                var emptyPickResultModel = InitEmptyPickResultModel();
                BindCurrent(emptyPickResultModel.MatchList);
            }
            else
            {
                DateTime startDate, endDate;
                _roundService.GetRoundRange(currentRound.Id, out startDate, out endDate);

                var pickResultModel = await InitPickResultModel(currentRound);
                    BindCurrent(pickResultModel.MatchList);
            }
        }

        private void BindCurrent(IEnumerable list)
        {
            // A fresh child view is built on every bind and replaces whatever the wrapper held
            // before.
            var currentPickUi = new PicksResultCurrentPublic();
            
            currentPickUi.SetListViewSource(list);
            PickResultWrapper.Children.Clear();
            PickResultWrapper.Children.Add(currentPickUi);
        }

        void ScrollWrapper_OnOnPickedEventHandler(object sender, EventArgs e)
        {
            var wrapper = (CustomScrollView) sender;

            // The strip reports the one-based round it snapped to; both arrow handlers compare
            // against this value.
            _roundNumber = wrapper.Round;

            RoundLabel.Text = "ROUND";

            HighlightRoundNumber(_roundNumber);

            var currentRound = _roundService.GetRoundByNumber(_roundNumber);

            BindingMatches(currentRound);
        }

        private void HighlightRoundNumber(int roundNumber)
        {
            // Every label is reset to grey first, so only the picked round ends up green.
            foreach (var label in RoundWrapper.Children)
            {
                (label as Label).TextColor = Color.FromHex(Colors.DEEPGRAY);
            }

            (RoundWrapper.Children[roundNumber - 1] as Label).TextColor = Color.FromHex(Colors.MAINGREEN);
        }
                
        private PickResultPublic InitEmptyPickResultModel()
        {
            var pickResult = new PickResultPublic
            {
                Id = "",
                PickEndDate = DateTime.UtcNow,
                MatchList = new List<PickResultPublic.Match>()
            };

            // Four rows of grey "TEAM" entries stand in for real matches.
            for (var i = 0; i < 4; i++)
            {
                pickResult.MatchList.Add(new PickResultPublic.Match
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

            return pickResult;
        }

        private async Task<PickResultPublic> InitPickResultModel(MatchRound currentRound)
        {
            DateTime startDate, endDate;
            _roundService.GetRoundRange(currentRound.Id, out startDate, out endDate);
            var pickResult = new PickResultPublic
            {
                Id = currentRound.Id, 
                PickEndDate = currentRound?.PickEndDate ?? DateTime.UtcNow,
                MatchList = new List<PickResultPublic.Match>()
            };

            // Each match becomes a view row with every pick flag off. Each margin is the team's
            // score as text, or null when there is no score yet.
            pickResult.MatchList = currentRound.Matches.Select((match, i) =>
            {
                var viewModel = new PickResultPublic.Match
                {
                    Id = match.Id,
                    RoundNumber = _roundService.GetRoundNumberById(currentRound.Id),
                    IsPicked = false,
                    IsAutoPick = false,
                    IsTeam1Picked = false,
                    IsTeam2Picked = false,
                    Team1PickedMargin = match.Team1Score != null ? match.Team1Score.ToString() : null,
                    Team2PickedMargin = match.Team2Score != null ? match.Team2Score.ToString() : null,                    
                    Team1 = _teamService.GetTeamById(match.Team1),
                    Team2 = _teamService.GetTeamById(match.Team2),
                    Team1Score = match.Team1Score,
                    Team2Score = match.Team2Score,
                    ShowButton = false,
                    ButtonText = "PICK",
                    CaculatedScore = "",
                    WinLabel = "",
                };                
                
                return viewModel;
            }).ToList();

            // Real team colours get a leading "#" here, while the placeholder rows use
            // Colors.DEEPGRAY unchanged.
            foreach (var match in pickResult.MatchList)
            {
                match.Team1.Colour = "#" + match.Team1.Colour;
                match.Team2.Colour = "#" + match.Team2.Colour;
            }

            return pickResult;
        }
    }
}
