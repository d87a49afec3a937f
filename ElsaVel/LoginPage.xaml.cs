/*
 * Runs the sign-in screen and routes the user to whichever root page a tap leads to. Login
 * validates both fields, checks host reachability, syncs public app data and then calls the user
 * service. On success it records the lowercased email with OneSignal and a view with Google
 * Analytics, then replaces the app's main page. The fixtures path needs no credentials but also
 * checks reachability and syncs first. Each failure path re-enables its button and hides the
 * loading overlay before returning.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElsaVel.Constants;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.CustomUI.Interfaces;
using ElsaVel.Utils;
using FFImageLoading.Forms;
using Autofac;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models.Response;
using Com.OneSignal;
using Plugin.GoogleAnalytics;
using ElsaVel.Views;

namespace ElsaVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage, IFormPage
    {
        private readonly IReachability _reachability;
        private readonly ISyncService _syncService;
        private readonly IUserService _userService;

        public LoginPage()
        {
            InitializeComponent();

            // The scope is disposed when this block ends, while the three fields keep the
            // instances resolved from it.
            using (var scope = BusinessLogic.Setup.AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = scope.Resolve<IReachability>();
                _syncService = scope.Resolve<ISyncService>();
                _userService = scope.Resolve<IUserService>();
            }

            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new BindableProperties();

            EntryPassword.IsPassword = true;

            EntryEmail.EnableMovePageForKeyboard(ScrollViewMain, this);
            EntryPassword.EnableMovePageForKeyboard(ScrollViewMain, this);

            // This runs after InitializeComponent, because it attaches gestures to the named XAML
            // elements that InitializeComponent creates.
            SetupEvents();
        }

        /// <summary>
        /// The button is disabled first to block repeat taps while this runs, and every early
        /// return turns it back on.
        /// </summary>
        private async void ButtonLogin_Clicked()
        {
            ButtonLogin.IsEnabled = false;


            // Validation runs before the overlay is shown, so a missing-field alert appears over
            // the plain form.
            if (!ValidateForms())
            {
                await DisplayAlert("Oops...", "Please fill all fields", "OK");
                ButtonLogin.IsEnabled = true;
                return;
            }

            LoadingOverlay.IsVisible = true;

            if (!_reachability.IsHostReachable(null))
            {
                await DisplayAlert("Oops...", "Unable to connect to the internet. Please check that wifi or mobile data is enabled.", "OK");
                ButtonLogin.IsEnabled = true;
                LoadingOverlay.IsVisible = false;
                return;
            }

            // Public data is synced before credentials are checked, so the sync still happens when
            // login fails.
            await SyncApp();

            var loginResponse = await _userService.Login(EntryEmail.GetEntryText.Trim(), EntryPassword.GetEntryText.Trim());
            
            LoadingOverlay.IsVisible = false;

            // A null response gets a generic message, while a response that is not successful
            // shows its own Message.
            if (loginResponse == null || !loginResponse.Successful)
            {
                await DisplayAlert("Oops...", loginResponse != null ? loginResponse.Message : "Unable to log in. Please try again.", "OK");
                ButtonLogin.IsEnabled = true;
                return;
            }

            OneSignal.Current.SyncHashedEmail(EntryEmail.GetEntryText.Trim().ToLower());
            GoogleAnalytics.Current.Tracker.SendView(EntryEmail.Text + "-Login");

            // Setting MainPage replaces the navigation root instead of pushing a page, so back
            // navigation cannot return to this page.
            Application.Current.MainPage = new NavigationPage(new MainPage());
        }

        /// <summary>
        /// Only null or empty values fail, so a field with just spaces passes here even though
        /// Login receives it trimmed to empty.
        /// </summary>
        private bool ValidateForms()
        {
            var valid = true;

            if (string.IsNullOrEmpty(EntryEmail.GetEntryText))
                valid = false;
           
            if (string.IsNullOrEmpty(EntryPassword.GetEntryText))
                valid = false;

            return valid;
        }

        private async Task SyncApp()
        {
            await _syncService.SyncPublicAppData();
        }

        #region IFormPage

        public void SetupEvents()
        {
            // Each Command calls an async void handler without awaiting it, so a tap returns
            // before the handler finishes.
            ButtonLogin.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { ButtonLogin_Clicked(); })
            });

            ButtonFixtures.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { ButtonFixtures_Clicked(); })
            });

            LabelForgot.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { ButtonForgot_Clicked(); })
            });

            LabelCreateAccount.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { ButtonCreate_Clicked(); })
            });


            FocusLinker.Link(LabelEmail, EntryEmail);
            FocusLinker.Link(LabelPassword, EntryPassword);
        }

        public void SetupFonts()
        {
        }
        #endregion

        /// <summary>
        /// This path never checks the form, and it leaves for the public main page once the sync
        /// finishes.
        /// </summary>
        private async void ButtonFixtures_Clicked()
        {
            LoadingOverlay.IsVisible = true;
            ButtonFixtures.IsEnabled = false;


            if (!_reachability.IsHostReachable(null))
            {
                await DisplayAlert("Oops...", "Unable to connect to the internet. Please check that wifi or mobile data is enabled.", "OK");
                ButtonFixtures.IsEnabled = true;
                LoadingOverlay.IsVisible = false;
                return;
            }

            await SyncApp();

            Application.Current.MainPage = new NavigationPage(new MainPublicPage());
        }

        private void ButtonForgot_Clicked()
        {
            Application.Current.MainPage = new NavigationPage(new ForgotPasswordPage());
        }

        private void ButtonCreate_Clicked()
        {
            // Only the exact value "NZ" selects the NZ account page, and any other value or an
            // unset variable selects the default page.
            Application.Current.MainPage = new NavigationPage(Environment.GetEnvironmentVariable("ELSAVEL_COUNTRY") == "NZ" ? new AccountDetailsNZPage() : new AccountDetailsPage());
        }

    }
}
