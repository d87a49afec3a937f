/*
 * Shows the signed-in player's leaderboard position, points and a ranked list of players. When the
 * view gets a parent, it shows a loading spinner, syncs the public app data, and loads the
 * personal data. It syncs the personal data again when none is cached or when the public data is
 * out of date. It then checks the login, builds a page model from both data sets and fills the
 * labels and list. The prizes button opens an external page with the prizes URL taken from the
 * cached public data.
 */
using System;
using System.Linq;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.Constants;
using ElsaVel.UIModel;
using ElsaVel.Utils;
using Autofac;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.BusinessLogic.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElsaVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaderboardView : ContentView
    {
        private readonly IReachability _reachability;
        private readonly IRoundService _roundService;
        private readonly IUserService _userService;
        private readonly ISyncService _syncService;
        private MainPage _parent;
        private AppModel _appModel;
        private MatchRound _currentRound;
        private PersonalInfo _personal;

        public LeaderboardView()
        {
            InitializeComponent();

            BindingContext = new BindableProperties();

            // Each service is resolved once here, and the fields keep the references after the
            // scope's using block ends.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = scope.Resolve<IReachability>();
                _roundService = scope.Resolve<IRoundService>();
                _userService = scope.Resolve<IUserService>();
                _syncService = scope.Resolve<ISyncService>();
            }
        }

        protected override async void OnParentSet()
        {
            base.OnParentSet();

            // Parent is null when the view is removed, and no loading is done in that case.
            if (Parent == null) return;

            MessagingCenter.Send<object>(this, "ShowLoadingSpinner");

            _parent = XamarinElement.FindParentElement<MainPage>(Parent);

            // Public data is synced first because IsDataOutOfDate compares against it, and
            // BuildPageModel reads its Leaderboard.
            _appModel = await _syncService.SyncPublicAppData();

            _currentRound = _roundService.GetCurrentRound();

            var outOfDate = _syncService.IsDataOutOfDate(_appModel);

            _personal = _syncService.GetPersonalAppData();

            // Personal data is re-fetched when there is no cached copy or the public data is
            // stale; a missing current round passes a null round id.
            if (_personal == null || outOfDate)
            {
                _personal = await _syncService.SyncPersonalAppData(_currentRound?.Id, false);
            }

            // The login check runs after both syncs; if it fails, the whole main page is swapped
            // for the login page and the view is not built.
            if (!_userService.IsLogin())
            {
                Application.Current.MainPage = new LoginPage();
                return;
            }

            InitPage();

            OutWrapper.IsVisible = true;

            MessagingCenter.Send<object>(this, "HideLoadingSpinner");
        }

        private void InitPage()
        {
            _parent.SetNavigation(false,
                Color.FromHex(Colors.MAINGREEN),
                Color.White,
                Color.FromHex(Colors.MAINGREEN),
                MainPageFooter.Leaderboard,
                null,
                BackButtonType.Custom,
                true);

            var model = BuildPageModel();

            // A null rank shows "-" and null points show "0".
            LabelPosition.Text = model.Dashboard.Rank?.ToString() ?? "-";
            LabelPositionUnit.Text = model.Dashboard.RankUnit;
            LabelPoints.Text = model.Dashboard.Points?.ToString() ?? "0";
            LabelShortName.Text = model.Dashboard.ShortName;
            // Rows whose name is blank are hidden; a row built from null first and last names
            // formats to " " and is dropped here.
            ViewUsers.ItemsSource = model.TeamRanks.Where(a => !string.IsNullOrWhiteSpace(a.Name));

            // The count includes the "__" placeholder row, so a result of 1 means no real players
            // remain. For example, an empty leaderboard with an unranked player gives only the
            // placeholder, so the message is shown instead of the list.
            if (model.TeamRanks.Count(a => !string.IsNullOrWhiteSpace(a.Name)) <= 1)
            {
                ViewUsers.IsVisible = false;
                StackMessage.IsVisible = true;
            }
        }

        private Leaderboard BuildPageModel()
        {
            // This assumes personal data with a player is present after OnParentSet's sync.
            var player = _personal.Data.Player;

            var playerDashboard = new Dashboard
            {
                FullName = string.Format("{0} {1}", player.FirstName.ToUpper(), player.LastName.ToUpper()),
                Rank = player.Rank,
                Round = _currentRound != null ? _roundService.GetRoundNumberById(_currentRound.Id) : 0,
                Points = player.Score
            };

            var leaderboard = _appModel.Leaderboard;

            var leaderboardModel = new Leaderboard
            {
                Dashboard = playerDashboard,

                TeamRanks = (from l in leaderboard
                    select new TeamRank
                    {
                        // Null scores and ranks become 0, so they sort ahead of ranked rows. The
                        // current user is matched by comparing player.Id with the entry id as a
                        // string and is highlighted green.
                        Id = l.Id.ToString(),
                        Points = l.Score.HasValue ? l.Score.Value : 0,
                        Name = string.Format("{0} {1}", l.FirstName, l.LastName),
                        Rank = l.Rank.HasValue ? l.Rank.Value : 0,
                        IsCurrentUser = player.Id == l.Id.ToString(),
                        BackgroundColour = player.Id == l.Id.ToString() ? Colors.MAINGREEN : Colors.WHITE,
                        Opacity = 1.0f
                    }).OrderBy(l => l.Rank).ToList()
            };

            var playerIncluded = leaderboardModel.TeamRanks.Any(t => t.IsCurrentUser);

            // The player's own row is appended after sorting, so it lands at the end. This happens
            // only when the player is missing from the public list and has both a score and a
            // rank.
            if (!playerIncluded)
            {
                if (player.Score != null)
                {
                    if (player.Rank != null)
                    {
                        var personalRank = new TeamRank
                        {
                            Id = player.Id,
                            Points = player.Score.Value,
                            Name = string.Format("{0} {1}", player.FirstName, player.LastName),
                            Rank = player.Rank.Value,
                            IsCurrentUser = true,
                            BackgroundColour = Colors.MAINGREEN,
                            Opacity = 1.0f
                        };

                        leaderboardModel.TeamRanks.Add(personalRank);
                    }
                }
            }

            // The placeholder at index 0 is fully transparent. Its name "__" passes InitPage's
            // blank-name filter, so it is still rendered as an invisible first row.
            var emptyTeam = new TeamRank
            {
                Id = "",
                Points = 0,
                Name = "__",
                Rank = 0,
                IsCurrentUser = false,
                BackgroundColour = Colors.WHITE,
                Opacity = 0f
            };

            leaderboardModel.TeamRanks.Insert(0, emptyTeam);

            return leaderboardModel;
        }

        private void ButtonPrizes_Clicked(object sender, EventArgs e)
        {
            // This reads the cached public data rather than syncing, and finds the MainPage again
            // from this view before opening the external page.
            var appModel = _syncService.GetPublicAppData();

            _parent = XamarinElement.FindParentElement<MainPage>(this);
            _parent.OpenView(new ExternalPageView(appModel.PrizesUrl, this));
        }
    }
}
