/*
 * Lets a user request a password reset by email. The constructor resolves its services, hides the
 * navigation bar and wires tap handlers; tapping back replaces the main page with a fresh login
 * page. Tapping the forgot button runs a fixed sequence: form validation, then a reachability
 * check, then the reset call with a loading overlay shown. On success the main page becomes a
 * thanks page; on failure the service's message is shown in an alert.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.Constants;
using ElsaVel.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElsaVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPage
    {
        readonly IReachability _reachability;
        readonly ISyncService _syncService;
        readonly IUserService _userService;

        public ForgotPasswordPage()
        {
            InitializeComponent();
            // The services are resolved inside a lifetime scope that is disposed when this block
            // exits; the fields keep the resolved instances.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = scope.Resolve<IReachability>();
                _syncService = scope.Resolve<ISyncService>();
                _userService = scope.Resolve<IUserService>();
            }
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new BindableProperties();
            SetupEvents();
        }

        private void SetupEvents()
        {
            BackButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Replaces the root page instead of popping a navigation stack, so the user
                    // returns to a newly built login page.
                    Application.Current.MainPage = new LoginPage();
                })
            });

            ButtonForgot.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await ResetPassword();
                })
            });

            FocusLinker.Link(LabelEmail, EntryEmail);
        }

        private async Task ResetPassword()
        {
            // Validation runs first, so empty or malformed input gets an alert without any network
            // check.
            if (!await ValidateForm())
            {
                return;
            }
            // The reachability check comes before the overlay is shown, so an offline device gets
            // an alert and the overlay never appears.
            if (!_reachability.IsHostReachable(null))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Unable to connect to the internet. Please check that wifi or mobile data is enabled.", "OK");
                return;
            }

            LoadingOverlay.IsVisible = true;
            var result = await _userService.ResetPassword(EntryEmail.Text);
            if (result.Successful)
            {
                Application.Current.MainPage = new ThanksPage();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", result.Message, "OK");
            }
            // On success the main page has already been swapped, so this line hides the overlay on
            // a page that is no longer displayed.
            LoadingOverlay.IsVisible = false;
        }

        private async Task<bool> ValidateForm()
        {
            // Both null and "" count as missing. This check comes before the format check, so a
            // blank field gets its own message.
            if (string.IsNullOrEmpty(EntryEmail.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please enter an Email", "OK");
                return false;
            }
            if (!Common.ValidateEmail(EntryEmail.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please enter a valid Email", "OK");
                return false;
            }
            return true;
        }
    }
}
