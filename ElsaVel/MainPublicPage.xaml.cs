/*
 * Hosts the public main screen, which hides the navigation bar and shows a picks results view in
 * its content area both on appearing and when the picks tab is tapped. Each accepted switch first
 * restyles the header, logo, back button and tab, then swaps in a new view. Switches are throttled
 * to one per second through a shared timestamp. The back button replaces the app's main page with
 * the login page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElsaVel.Constants;
using ElsaVel.CustomUI;
using ElsaVel.Views;
using Autofac;
using System.Dynamic;
using ElsaVel.BusinessLogic.Enums;
using System.Threading.Tasks;
using FFImageLoading;

namespace ElsaVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPublicPage : ContentPage
    {
        /// <summary>
        /// Time of the last accepted switch; MinValue lets the first call through.
        /// </summary>
        private DateTime _lastNavigationDate = DateTime.MinValue;

        public MainPublicPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new BindableProperties();

            SetupEvents();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Defers the rest of the method, so the view is built after OnAppearing has returned
            // to its caller.
            await Task.Yield();

            PicksClicked();
        }

        public void SetupEvents()
        {
            PicksLayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(PicksClicked)
            });
        }

        public void PicksClicked()
        {
            if (canNavigate())
            {
                SetNavigation(true, Color.White, Color.FromHex(Colors.MAINGREEN), Color.White, MainPageFooter.TEAM_QUESTION, null, BackButtonType.BACK);
                // Clearing first keeps exactly one picks view in the wrapper; each accepted call
                // builds a new one.
                ViewWrapper.Children.Clear();
                ViewWrapper.Children.Add(new PicksResultPublic() { VerticalOptions = LayoutOptions.FillAndExpand });
            }
        }

        private bool canNavigate()
        {
            // A rejected call leaves the timestamp alone, so the window counts from the last
            // accepted switch: taps at 0s, 0.6s and 1.2s give true, false, true.
            if ((DateTime.UtcNow - _lastNavigationDate).TotalSeconds > 1)
            {
                _lastNavigationDate = DateTime.UtcNow;
                return true;
            }

            return false;
        }

        private void SetBackButtonEvent()
        {
            // Clearing first stops repeated SetNavigation calls from stacking handlers that would
            // each swap the main page.
            BackButtonImageWrapper.GestureRecognizers.Clear();
            BackButtonImageWrapper.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command((obj) =>
                {
                    Application.Current.MainPage = new LoginPage();
                })
            });
        }

        private void InitIcons()
        {
            // Resets the tab to its inactive look; SetNavigation then sets it active, so this must
            // run first.
            ImagePicks.Source = ImageSource.FromFile("picks_inactive.png");
            TextPicks.TextColor = Color.FromHex(Colors.DEEPGRAY);
        }

        public void SetHeaderBackground(Color color)
        {
            var headerImage = "zallanex_electric_white.png";

            HeaderLayout.BackgroundColor = color;
            // Only exactly white gets the green logo, so it stays visible on a light header.
            if (color == Color.White)
            {
                headerImage = "zallanex_electric_green.png";
            }

            HeaderImage.Source = ImageSource.FromFile(headerImage);
        }

        public void SetNavigation(bool needBackBtn, Color HeaderBg, Color ShortNameBg, Color ShortNameColor, MainPageFooter footer, View returnView = null, BackButtonType backButtonType = BackButtonType.BACK)
        {
            InitIcons();

            // When hidden, the earlier tap handler is kept but cannot be reached.
            BackButtonImageWrapper.IsVisible = needBackBtn;
            if (needBackBtn)
            {
                BackButtonImage.Source = ImageSource.FromFile("back_green.png");
                SetBackButtonEvent();
            }

            SetHeaderBackground(HeaderBg);

            ImagePicks.Source = ImageSource.FromFile("picks_active.png");
            TextPicks.TextColor = Color.FromHex(Colors.MAINGREEN);
        }
    }
}
