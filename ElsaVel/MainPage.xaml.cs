using System;
using Autofac;
using ElsaVel.Constants;
using ElsaVel.CustomUI.Interfaces;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using Xamarin.Forms;
using ElsaVel.Views;

namespace ElsaVel
{
    public partial class MainPage : ContentPage, IFormPage
    {
        #region Fields
        private readonly IReachability _reachability;
        private readonly IRoundService _roundService;
        private readonly ISyncService _syncService;
        private readonly IUserService _userService;

        /// <summary>
        /// -1 means no footer view is open. 0, 1 and 2 are Dashboard, Picks and Leaderboard,
        /// matching the indices passed to canNavigate.
        /// </summary>
        private int _activePageIndex = -1;
        /// <summary>
        /// MinValue makes the first one-second check always pass.
        /// </summary>
        private DateTime _lastNavigationDate = DateTime.MinValue;
        #endregion

        public MainPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new BindableProperties();

            // The scope is disposed after the using block. Only the resolved instances are kept.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = scope.Resolve<IReachability>();
                _roundService = scope.Resolve<IRoundService>();
                _syncService = scope.Resolve<ISyncService>();
                _userService = scope.Resolve<IUserService>();
            }

            SetupEvents();
            // This runs in the constructor. The index is -1 and the date is MinValue, so
            // canNavigate(0) passes and the dashboard opens at once.
            DashboardClicked();
        }

        /// <summary>
        /// This is async void, so it is not awaited by the caller. Login state is read only after
        /// the personal sync has finished. If the user is not logged in, the root is replaced and
        /// base.OnAppearing is skipped.
        /// </summary>
        protected override async void OnAppearing()
        {
            var currentRound = _roundService.GetCurrentRound();
            // With no current round, a null id is passed to the sync.
            var data = await _syncService.SyncPersonalAppData(currentRound?.Id, true);

            if (!_userService.IsLogin())
            {
                Application.Current.MainPage = new LoginPage();
                
                return;
            }

            // The sync result must carry Data.Player here, otherwise this line throws.
            ShortNameLabel.Text = data.Data.Player.ShortName;

            base.OnAppearing();
        }

        #region Methods
        /// <summary>
        /// Adds tap events to the header image, the footer buttons (Dashboard, Picks, Leaderboard)
        /// and the short name label (opens ProfileView),
        /// and subscribes to the messages that show and hide the loading spinner
        /// </summary>
        public void SetupEvents()
        {            
            HeaderImage.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => HeaderImageClicked()) });
            DashboardLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => DashboardClicked()) });
            PicksLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => PicksClicked()) });
            LeaderboardLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => LeaderboardClicked()) });
            ShortNameLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => 
            {
                OpenView(new ProfileView());
            })});
            
            // Senders call Send<Object>. The type argument must match Subscribe<object> or the
            // message is not delivered.
            MessagingCenter.Subscribe<object>(this, "ShowLoadingSpinner", delegate(object sender) 
            {
                LoadingOverlay.IsVisible = true;
            });
            
            MessagingCenter.Subscribe<object>(this, "HideLoadingSpinner", delegate(object sender) 
            {
                LoadingOverlay.IsVisible = false;
            });
        }

        /// <summary>
        /// Having taken sent parameter for Back Navigation Button click event, sets it to the button
        /// </summary>
        /// <param name="item">Contains the name of View with content to have its content displayed</param>
        private void SetBackButtonEvent(View item)
        {
            // Clear first so only one back handler exists. Without it, each call would add another
            // handler and one tap would open several views.
            BackButtonImageWrapper.GestureRecognizers.Clear();
            BackButtonImageWrapper.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OpenView(item)) });
        }
        /// <summary>
        /// Sets the header background color, as well as changes logo to the legible one 
        /// </summary>
        /// <param name="color">Type of color</param>
        public void SetHeaderBackground(Color color)
        {
            var source = "zallanex_electric_white.png";
            HeaderLayout.BackgroundColor = color;

            // A white header gets the green logo. Every other colour gets the white logo.
            if (color == Color.White)
            {
                source = "zallanex_electric_green.png";
            }

            HeaderImage.Source = ImageSource.FromFile(source);
        }

        #region Navigation logic
        /// <summary>
        /// Sets up the header and the footer for the current view:
        /// the back button and its target, the header background, the short name look
        /// and the highlighted footer item
        /// </summary>
        /// <param name="needBackBtn">It this page needed Back Navigation</param>
        /// <param name="HeaderBg">Its background color</param>
        /// <param name="ShortNameBg">Background of the short name image</param>
        /// <param name="ShortNameColor">Its color</param>
        /// <param name="footer">Footer item to highlight</param>
        /// <param name="returnView">View opened by the back button</param>
        /// <param name="backButtonType">Color of the back button</param>
        /// <param name="showFooter">Not used</param>
        public void SetNavigation(bool needBackBtn, Color HeaderBg, Color ShortNameBg, Color ShortNameColor, MainPageFooter footer, View returnView = null, BackButtonType backButtonType = BackButtonType.White, bool showFooter = true)
        {
            // All footer items are reset to inactive first, so at most one item is highlighted
            // after this call.
            InitIcons();
            BackButtonImageWrapper.IsVisible = needBackBtn;

            // If returnView is null, the button is still shown, but its image and tap handler stay
            // as the previous call set them.
            if (needBackBtn && returnView != null)
            {
                switch (backButtonType)
                {
                    case BackButtonType.White:
                        BackButtonImage.Source = ImageSource.FromFile("back_white.png");
                        break;
                    case BackButtonType.Green:
                        BackButtonImage.Source = ImageSource.FromFile("back_green.png");
                        break;
                };

                SetBackButtonEvent(returnView);
            }

            SetHeaderBackground(HeaderBg);

            // Any background other than white selects the green round image.
            ShortNameImage.Source = ShortNameBg == Color.White ? "round_white" : "round_green";
            ShortNameLabel.TextColor = ShortNameColor;

            // A footer value outside these three leaves every item inactive.
            switch (footer)
            {
                case MainPageFooter.Dashboard:
                    ImageDashboard.Source = ImageSource.FromFile("dashboard_active.png");
                    TextDashboard.TextColor = Color.FromHex(Colors.MAINGREEN);
                    break;
                case MainPageFooter.Picks:
                    ImagePicks.Source = ImageSource.FromFile("picks_active.png");
                    TextPicks.TextColor = Color.FromHex(Colors.MAINGREEN);
                    break;
                case MainPageFooter.Leaderboard:
                    ImageLeaderboard.Source = ImageSource.FromFile("leaderboard_active.png");
                    TextLeaderboard.TextColor = Color.FromHex(Colors.MAINGREEN);
                    break;
            }
        }

        /// <summary>
        /// Method that navigates to another page
        /// </summary>
        /// <param name="item">Contains the name of View with content</param>
        public void OpenView(View item)
        {
            // The index is set from the view's type, not from the footer tap. Views opened any
            // other way, such as by the back button, still keep the guard correct. Views of other
            // types reset the index to -1 so any footer tap works again.
            if (item is DashboardView)
            {
                _activePageIndex = 0;
            }
            else if (item is PicksResult)
            {
                _activePageIndex = 1;
            }
            else if (item is LeaderboardView)
            {
                _activePageIndex = 2;
            }
            else
            {
                _activePageIndex = -1;
            }

            item.VerticalOptions = LayoutOptions.FillAndExpand;
            // ViewWrapper holds exactly one child: the current view.
            ViewWrapper.Children.Clear();
            ViewWrapper.Children.Add(item);
        }
        #endregion
        /// <summary>
        /// Clicked event on the header image
        /// leads to the Dashboard (DashboardView)
        /// </summary>
        public void HeaderImageClicked()
        {
            DashboardClicked();
        }

        /// <summary>
        /// Clicked event on Dashboard button at the bottom panel
        /// leads to the Dashboard (DashboardView)
        /// </summary>
        public void DashboardClicked()
        {
	        // No SetNavigation call here. DashboardView sets the header and footer itself once it
	        // is attached.
	        if (canNavigate(0))
	        {
		        OpenView(new DashboardView());
	        }
        }

        /// <summary>
        /// Clicked event on Picks button at the bottom panel
        /// leads to the page with picks (PicksResult)
        /// </summary>
        public void PicksClicked()
        {
	        if (canNavigate(1))
	        {
		        // Picks sets its header and footer before the view is added.
		        SetNavigation(false, Color.White, Color.FromHex(Colors.MAINGREEN), Color.White, MainPageFooter.Picks);
		        OpenView(new PicksResult());
	        }
        }
        /// <summary>
        /// Clicked event on Leaderboard button at the bottom panel
        /// leads to the page with the leaderboard (LeaderboardView)
        /// </summary>
        public void LeaderboardClicked()
        {
	        if (canNavigate(2))
	        {
		        OpenView(new LeaderboardView());
	        }
        }

        /// <summary>
	    /// prevents Navigation to the View that is already open and navigating more often than once a second
	    /// </summary>        
	    private bool canNavigate(int index)
	    {
		    // A tap is rejected if it targets the open view or comes within one second of the last
		    // accepted one. Rejected taps do not move the timestamp. Example: taps at 0 s, 0.6 s
		    // and 1.2 s; the first and third pass.
		    if (_activePageIndex != index)
		    {
			    if ((DateTime.UtcNow - _lastNavigationDate).TotalSeconds > 1)
			    {
				    _lastNavigationDate = DateTime.UtcNow;
				    return true;
			    }
		    }
		    return false;
	    }

	    /// <summary>
        /// Changes Color on the Footer icons
        /// </summary>
        private void InitIcons()
        {
            // An item's image is reassigned only when it is not already gray.
            if (TextDashboard.TextColor != Color.FromHex(Colors.DEEPGRAY))
            {
                ImageDashboard.Source = ImageSource.FromFile("dashboard_inactive.png");
                TextDashboard.TextColor = Color.FromHex(Colors.DEEPGRAY);
            }

            if (TextPicks.TextColor != Color.FromHex(Colors.DEEPGRAY))
            {
                ImagePicks.Source = ImageSource.FromFile("picks_inactive.png");
                TextPicks.TextColor = Color.FromHex(Colors.DEEPGRAY);
            }

            if (TextLeaderboard.TextColor != Color.FromHex(Colors.DEEPGRAY))
            {
                ImageLeaderboard.Source = ImageSource.FromFile("leaderboard_inactive.png");
                TextLeaderboard.TextColor = Color.FromHex(Colors.DEEPGRAY);
            }
        }
        #endregion

        #region Fonts Setup
        public void SetupFonts() {}

        #endregion
    }   
}
