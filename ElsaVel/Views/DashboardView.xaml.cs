/*
 * Drives the dashboard screen shown inside MainPage. When the view is attached to a parent, it
 * shows a spinner and refreshes public app data if that data is missing or out of date. It then
 * syncs the player's personal data for the current round, or shows the login page if the user is
 * not logged in. InitPage sets up the header and may open a result view or a trophy view before it
 * binds points, position, greeting text and a tappable banner. The picks button checks
 * connectivity and round state to choose between MainPage's picks handler and a new PicksView.
 * _parent, _appModel, _currentRound and _personal are filled in OnParentSet and read by every
 * later step.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Com.OneSignal;
using FFImageLoading.Forms;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.BusinessLogic.Storage.Interfaces;
using ElsaVel.Constants;
using ElsaVel.CustomUI;
using ElsaVel.UIModel;
using ElsaVel.Utils;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElsaVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardView : ContentView
    {
        /// <summary>
        /// Set in OnParentSet. Every navigation call below (SetNavigation, OpenView, PicksClicked)
        /// goes through it, so those methods depend on OnParentSet having run first.
        /// </summary>
        private MainPage _parent;
        private readonly IReachability _reachability;
        private readonly IRoundService _roundService;
        private readonly ISyncService _syncService;
        private readonly ITrophyService _trophyService;
        private readonly IStorageProvider _storageProvider;
        private readonly IUserService _userService;

        private AppModel _appModel;
        private MatchRound _currentRound;
        private PersonalInfo _personal;

        public DashboardView()
        {
            InitializeComponent();
            BindingContext = new BindableProperties();

            // Services are resolved from a short-lived Autofac lifetime scope that is disposed at
            // the end of the block; the fields keep the resolved instances.
            using (var innerScope = AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = innerScope.Resolve<IReachability>();
                _roundService = innerScope.Resolve<IRoundService>();
                _syncService = innerScope.Resolve<ISyncService>();
                _trophyService = innerScope.Resolve<ITrophyService>();
                _storageProvider = innerScope.Resolve<IStorageProvider>();
                _userService = innerScope.Resolve<IUserService>();
            }
        }

        /// <summary>
        /// Called whenever Parent changes. A null Parent means the view was detached, so the
        /// loading work runs only on attach. Because the method is async void, its caller cannot
        /// await it or observe its exceptions.
        /// </summary>
        protected override async void OnParentSet()
        {
            base.OnParentSet();

            if(Parent == null)
            {
                return;
            }

            MessagingCenter.Send<Object>(this,"ShowLoadingSpinner");

            _parent = Parent.FindParentElement<MainPage>();
            
            // The cached public data is used unless it is absent or the sync service reports it
            // out of date, in which case it is fetched again.
            _appModel = _syncService.GetPublicAppData();
            var isPublicAppDataOutDate = _syncService.IsDataOutOfDate(_appModel);
            if (_appModel == null || isPublicAppDataOutDate)
            {
                _appModel = await _syncService.SyncPublicAppData();
            }

            _currentRound = _roundService.GetCurrentRound();
            // The null-conditional operator passes a null round id when there is no current round.
            _personal = await _syncService.SyncPersonalAppData(_currentRound?.Id, true);

            if (!_userService.IsLogin())
            {
                // this view has been initialized for some reason while the player is not login
                // render login page
                Application.Current.MainPage = new LoginPage();
                return;
            }

            // Tags the push-notification user with the player's user type, which requires
            // _personal.Data.Player to be present.
            OneSignal.Current.SendTag("UserGroup", _personal.Data.Player.UserTypeStr);
            await InitPage();

            // Reached only after InitPage finishes, including when InitPage returns early after
            // opening a result or trophy view.
            MessagingCenter.Send<Object>(this, "HideLoadingSpinner");
        }

        private async Task InitPage()
        {
            // The header and footer are set before the checks, so they apply even when a result or
            // trophy view replaces the dashboard content.
            _parent.SetNavigation(
                needBackBtn: false,
                HeaderBg: Color.White,
                ShortNameBg: Color.FromHex(Colors.MAINGREEN),
                ShortNameColor: Color.White,
                footer: MainPageFooter.Dashboard);

            // Order matters here: a pending result page for the previous round takes precedence
            // over trophies. Either one stops the dashboard labels from being bound on this pass.
            if (!CheckResult())
            {
                return;
            }
            if (!await CheckTrophies())
            {
                return;
            }

            BindData();
            LabelPointsLabel.Text = "POINTS";
            LabelPositionLabel.Text = "POSITION";
            ButtonPicks.IsVisible = true;
        }

        /// <summary>
        /// Returns false when it has scheduled the previous round's ResultView, and true when the
        /// dashboard should render. For example, if the previous round has ended and
        /// IsResultPagePopped is false, the flag is saved as true, the view is opened and false is
        /// returned; the next visit returns true.
        /// </summary>
        private bool CheckResult()
        {
            // check if player has ever seen result page for previous round, if not, pop it up
            var previousRound = _roundService.GetPreviousRound();
            if (previousRound == null)
            {
                return true;
            }
            var localRoundStatus = _roundService.GetLocalRoundStatus(previousRound.Id);
            DateTime roundStartDate;
            DateTime roundEndDate;
            _roundService.GetRoundRange(previousRound.Id, out roundStartDate, out roundEndDate);
            if (DateTime.UtcNow >= roundEndDate && (!localRoundStatus.IsResultPagePopped))
            {
                // The flag is saved before the view opens, so the result page pops up only once
                // per round.
                localRoundStatus.IsResultPagePopped = true;
                _roundService.SaveRoundStatus(localRoundStatus);
                // Opening the view is posted to the main thread, and the method returns false
                // without waiting for it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _parent.OpenView(new ResultView(this));
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false after opening a TrophyView for the unopened trophy type returned by the
        /// service. TrophyType.Empty means there is none, and the dashboard continues.
        /// </summary>
        private async Task<bool> CheckTrophies()
        {
            var trophyType = await _trophyService.CheckUnopenedTrophy();
            if (trophyType != TrophyType.Empty)
            {
                // The analytics view name is the player's email, then the trophy type, then
                // "-Trophy".
                GoogleAnalytics.Current.Tracker.SendView(_personal.Data.Player.Email + trophyType + "-Trophy");

                _parent.OpenView(new TrophyView(trophyType, this));
                return false;
            }

            return true;
        }

        private void BindData()
        {
            var pageModel = BuildPageModel();

            // When points or rank are missing, the welcome layout is shown and the points and
            // position labels are hidden.
            if (pageModel.Points == null || pageModel.Rank == null)
            {
                LabelPoints.IsVisible = false;
                LabelPointsLabel.IsVisible = false;
                LabelPosition.IsVisible = false;
                LabelPositionLabel.IsVisible = false;
                LabelAltContent.IsVisible = true;
                LabelLine1.Text = "WELCOME";
                LabelLine2.Text = pageModel.FirstName;
                ButtonPicks.Text = String.Format("ROUND {0} : PICK N GO!", pageModel.Round.Value);
            }
            else
            {
                // Names longer than 5 characters get their own second line; shorter names share it
                // with "THIS". For example, "Sam" gives "LET'S DO" / "THIS Sam", and "Alexander"
                // gives "LET'S DO THIS" / "Alexander".
                if (pageModel.FirstName.Length > 5)
                {
                    LabelLine1.Text = "LET'S DO THIS";
                    LabelLine2.Text = pageModel.FirstName;
                }
                else
                {
                    LabelLine1.Text = "LET'S DO";
                    LabelLine2.Text = "THIS " + pageModel.FirstName;
                }
                LabelPoints.Text = pageModel.Points.Value.ToString();
                var fonts = new Fonts();
                var formattedText = new FormattedString();
                // The rank number is shown at size 60 and the RankUnit suffix at size 14, both in
                // one label.
                formattedText.Spans.Add(new Span { Text = pageModel.Rank.Value.ToString(), FontSize = 60, FontFamily = fonts.BrandonGrotesqueBlack });
                formattedText.Spans.Add(new Span { Text = pageModel.RankUnit, FontSize = 14, FontFamily = fonts.BrandonGrotesqueBlack });
                LabelPosition.FormattedText = formattedText;
            }
            
            // When there is no current round, BuildPageModel sets Round to 0, so Round has a value
            // in that case.
            ButtonPicks.Text = String.Format("ROUND {0} : PICK N GO!", pageModel.Round.Value);
            // The banner image is loaded from the on-device path resolved by the storage provider.
            ImageDashboard.Source = _storageProvider.GetPersonalPath(pageModel.DashboardImageUrlOnDevice);
            ImageDashboardCaptionLabel.Text = pageModel.DashboardImageCaption;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, args) =>
            {
                GoogleAnalytics.Current.Tracker.SendView(_personal.Data.Player.Email + "-Banner");
                _parent.OpenView(new ExternalPageView(pageModel.DashboardImageLinkUrl, this));
            };
            // Clearing the recognizers first keeps a single tap handler on the banner when
            // BindData runs more than once.
            ImageDashboard.GestureRecognizers.Clear();
            ImageDashboard.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// Combines the player profile (name, rank, score) with public app data (banner image, link
        /// and caption). Round is the number of the current round, or 0 when there is none.
        /// </summary>
        private Dashboard BuildPageModel()
        {
            var profileModel = _personal.Data.Player;
            var pagemodel = new Dashboard
            {
                FullName = String.Format("{0} {1}", profileModel.FirstName, profileModel.LastName),
                Rank = profileModel.Rank,
                Round = _currentRound != null ? _roundService.GetRoundNumberById(_currentRound.Id) : 0,
                Points = profileModel.Score,
                DashboardImageUrl = _appModel.DashboardImageUrl,
                DashboardImageUrlOnDevice = _appModel.DashboardImageUrlOnDevice,
                DashboardImageLinkUrl = _appModel.DashboardImageLinkUrl,
                DashboardImageCaption = _appModel.DashboardImageCaption
            };
            return pagemodel;
        }

        /// <summary>
        /// The button is disabled while the choice is made and re-enabled on every path except the
        /// one that opens PicksView.
        /// </summary>
        private async void ButtonPicks_Clicked(object sender, EventArgs e)
        {
            ButtonPicks.IsEnabled = false;
            if (!_reachability.IsHostReachable(null))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Unable to connect to the internet. Please check that wifi or mobile data is enabled.", "OK");
                ButtonPicks.IsEnabled = true;
                return;
            }
            if (_currentRound != null && _currentRound.Matches.Any())
            {
                DateTime roundStartDate;
                DateTime roundEndDate;
                _roundService.GetRoundRange(_currentRound.Id, out roundStartDate, out roundEndDate);
                // Once the current round's pick deadline has passed, MainPage's PicksClicked
                // handles the tap.
                if (DateTime.UtcNow > _currentRound.PickEndDate)
                {
                    _parent.PicksClicked();
                    ButtonPicks.IsEnabled = true;
                    return;
                }
                var roundStatus = _roundService.GetLocalRoundStatus(_currentRound.Id);
                // If there is no local status, the round is flagged as picked, or every match is
                // picked, PicksClicked handles the tap. Otherwise PicksView opens so picks can be
                // made.
                if (roundStatus == null || roundStatus.IsPicked || roundStatus.MatchStatuses.All(m => m.IsPicked))
                {
                    _parent.PicksClicked();
                    ButtonPicks.IsEnabled = true;
                    return;
                }
                _parent.OpenView(new PicksView { VerticalOptions = LayoutOptions.FillAndExpand });
            }
            else
            {
                // Reached when there is no current round or the round has no matches.
                await Application.Current.MainPage.DisplayAlert("Oops...", "Currently there's no round available!!!", "OK");
                ButtonPicks.IsEnabled = true;
            }
        }
    }
}
