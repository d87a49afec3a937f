/*
 * Implements a sign-up form page. The constructor fills the user-type picker and resets every
 * picker to its prompt entry at index 0, and only then wires the picker handlers and tap gestures.
 * Picker handlers stop the user from going back to a prompt, and they show or hide the membership
 * questions depending on the user type and membership answer. Pressing create runs ValidateForm,
 * then sends a RegisterRequest and syncs public app data. On success it logs in, reports the email
 * to OneSignal and Google Analytics, and replaces the main page. The visibility of StackIsMember
 * and StackJoinMember controls both which pickers are validated and which flags go into the
 * request.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using ElsaVel.BusinessLogic;
using ElsaVel.BusinessLogic.Constants;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models.Request;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.Constants;
using ElsaVel.CustomUI;
using ElsaVel.Utils;
using ElsaVel.Views;
using Com.OneSignal;
using Plugin.GoogleAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ElsaVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountDetailsPage : ContentPage
    {

        /// <summary>
        /// The three services are resolved once in the constructor inside a lifetime scope that
        /// closes at the end of the using block. These fields keep the references for the life of
        /// the page.
        /// </summary>
        private readonly IReachability _reachability;
        private readonly ISyncService _syncService;
        private readonly IUserService _userService;

        public AccountDetailsPage()
        {
            InitializeComponent();

            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = scope.Resolve<IReachability>();
                _syncService = scope.Resolve<ISyncService>();
                _userService = scope.Resolve<IUserService>();
            }

            // The page draws its own back button, so the navigation bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new BindableProperties();
            // InitPage must run before SetupEvents. Its SelectedIndex = 0 assignments would
            // otherwise trigger SelectedIndexChanged, which would move every picker off its prompt
            // to index 1.
            InitPage();
            SetupEvents();
        }

        /// <summary>
        /// Index 0 of each picker is a prompt that ValidateForm treats as "nothing chosen". User
        /// types from GlobalSettings.UserTypeArray therefore start at index 1. Only PickerType's
        /// items are built here; the other pickers already hold their items when this runs.
        /// </summary>
        private void InitPage()
        {
            // Clearing first keeps the user-type list from holding duplicate entries if the items
            // were already present.
            PickerType.Items.Clear();
            PickerType.Items.Add("Select your user type");
            foreach (var usertype in GlobalSettings.UserTypeArray)
            {
                PickerType.Items.Add(usertype);
            }
            PickerState.SelectedIndex = 0;
            PickerType.SelectedIndex = 0;
            PickerIsMember.SelectedIndex = 0;
            PickerJoinMember.SelectedIndex = 0;

        }

        private void SetupEvents()
        {
            // Handlers run in the order they are added. On PickerType and PickerIsMember, the
            // prompt guard runs before the visibility handler, so the visibility handler sees the
            // corrected index.
            PickerState.SelectedIndexChanged += SelectedIndexChanged;
            PickerType.SelectedIndexChanged += SelectedIndexChanged;
            PickerType.SelectedIndexChanged += PickerTypeChanged;
            PickerIsMember.SelectedIndexChanged += SelectedIndexChanged;
            PickerIsMember.SelectedIndexChanged += PickerIsMemberChanged;
            PickerJoinMember.SelectedIndexChanged += SelectedIndexChanged;

            BackButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The login page replaces the root page, so there is no navigation stack to
                    // return to.
                    Application.Current.MainPage = new LoginPage();
                })
            });

            ButtonCreate.GestureRecognizers.Add( new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    await CreateAccount();
                })
            });

            ImageTCLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    // Cached public app data is used when present. A sync is attempted only when
                    // nothing is cached and the host is reachable, with the overlay shown while it
                    // runs. The terms page opens only if app data was obtained.
                    var appModel = _syncService.GetPublicAppData();
                    if (appModel == null)
                    {
                        LoadingOverlay.IsVisible = true;
                        if (!_reachability.IsHostReachable())
                        {
                            await DisplayAlert("Oops...", "Unable to connect to the internet. Please check that wifi or mobile data is enabled.", "OK");
                        }
                        else
                        {
                            appModel = await _syncService.SyncPublicAppData();
                        }

                        LoadingOverlay.IsVisible = false;
                    }

                    if (appModel != null)
                    {
                        await Navigation.PushModalAsync(new TermsConditionsPage());
                    }
                    else
                    {
                        await DisplayAlert("Oops...", "Terms and conditions could not be loaded at this time. Please ensure you are connected to the internet and try again.", "OK");
                    }
                })
            });

           // Each label, arrow image or picker row is linked to the entry or picker beside it
           // through FocusLinker.
           FocusLinker.Link(LabelEmail, EntryEmail);
           FocusLinker.Link(LabelConfirmEmail, EntryConfirmEmail);
           FocusLinker.Link(LabelPassword, EntryPassword);
           FocusLinker.Link(LabelFirstName, EntryFirstName);
           FocusLinker.Link(LabelLastName, EntryLastName);
           FocusLinker.Link(LabelPhoneNumber, EntryPhoneNumber);
           FocusLinker.Link(LabelMemberNumber, EntryMemberNumber);
           FocusLinker.Link(LabelCompanyName, EntryCompanyName);
           FocusLinker.Link(ImgStateArrow, PickerState);
           FocusLinker.Link(StackState, PickerState);
           FocusLinker.Link(ImgTypeArrow, PickerType);
           FocusLinker.Link(StackType, PickerType);
           FocusLinker.Link(ImgIsMemberArrow, PickerIsMember);
           FocusLinker.Link(StackIsMember, PickerIsMember);
           FocusLinker.Link(ImgJoinMemberArrow, PickerJoinMember);
           FocusLinker.Link(StackJoinMember, PickerJoinMember);
           
        }

        /// <summary>
        /// Prevents a picker from settling on its prompt. Choosing index 0 sets index 1, which
        /// raises the event again. On that second pass the index is 1, so the recursion stops.
        /// Example: picking "Select your user type" jumps to the first user type.
        /// </summary>
        void SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker.SelectedIndex == 0)
            {
                picker.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Indices 2 and 4 are the second and fourth entries of UserTypeArray, shifted by one for
        /// the prompt. Only those types are asked the membership question.
        /// </summary>
        void PickerTypeChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker.SelectedIndex == 2 || picker.SelectedIndex == 4)
            {
                LabelIsMember.IsVisible = true;
                StackIsMember.IsVisible = true;
                // The guard is detached so the membership answer can be reset to its prompt
                // instead of being pushed to index 1. PickerIsMemberChanged still runs, but index
                // 0 matches neither of its branches.
                PickerIsMember.SelectedIndexChanged -= SelectedIndexChanged;
                PickerIsMember.SelectedIndex = 0; 
                PickerIsMember.SelectedIndexChanged += SelectedIndexChanged;
            }
            else
            {
                // Hidden rows are skipped by ValidateForm and leave IsMember and JoinMember unset
                // in CreateAccount.
                LabelIsMember.IsVisible = false;
                StackIsMember.IsVisible = false;
                LabelJoinMember.IsVisible = false;
                StackJoinMember.IsVisible = false;
                LabelMemberNumber.IsVisible = false;
                EntryMemberNumber.IsVisible = false;
            }

        }

        /// <summary>
        /// Index 1 shows the member-number entry. Index 2 shows the join question, reset to its
        /// prompt with the guard detached, as in PickerTypeChanged. CreateAccount turns these
        /// answers into flags by comparing the selected text with "Yes".
        /// </summary>
        void PickerIsMemberChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            if (picker.SelectedIndex == 1)
            {
                LabelMemberNumber.IsVisible = true;
                EntryMemberNumber.IsVisible = true;
                LabelJoinMember.IsVisible = false;
                StackJoinMember.IsVisible = false;
            }

            if (picker.SelectedIndex == 2)
            {
                LabelMemberNumber.IsVisible = false;
                EntryMemberNumber.IsVisible = false;
                LabelJoinMember.IsVisible = true;
                StackJoinMember.IsVisible = true;
                PickerJoinMember.SelectedIndexChanged -= SelectedIndexChanged;
                PickerJoinMember.SelectedIndex = 0;
                PickerJoinMember.SelectedIndexChanged += SelectedIndexChanged;
            }
        }

        private async Task CreateAccount()
        {
            // ValidateForm has already shown its own alert when it returns false, so nothing more
            // is shown here.
            if (! await ValidateForm()) return;

            LoadingOverlay.IsVisible = true;
            // The overlay is turned on first and turned off before the alert, so it never stays
            // visible after an early return.
            if (! _reachability.IsHostReachable()) {

                LoadingOverlay.IsVisible = false;
                await Application.Current.MainPage.DisplayAlert("Oops...", "Unable to connect to the internet. Please check that wifi or mobile data is enabled.", "OK");
                return;
            }
           
                // Names are trimmed and split on single spaces, keeping the first word of the
                // first name and the last word of the last name. Example: " Mary Ann " gives
                // "Mary", and "van Dyke" gives "Dyke". CountryCode is always 1.
                var request = new RegisterRequest
                {
                    FirstName = EntryFirstName.Text.Trim().Split(' ').First(),
                    LastName = EntryLastName.Text.Trim().Split(' ').Last(),
                    Password = EntryPassword.Text.Trim(),
                    Email = EntryEmail.Text,
                    PhoneNumber = EntryPhoneNumber.Text,
                    CompanyName = EntryCompanyName.Text,
                    ClubLorsalixNumber = EntryMemberNumber.Text,
                    StateStr =  PickerState.SelectedItem.ToString(),
                    UserTypeStr = PickerType.SelectedItem.ToString(),
                    CountryCode = 1
                };


                // IsMember and JoinMember are set only when their rows are visible; otherwise they
                // keep the request's default values.
                if (StackIsMember.IsVisible)
                {
                    request.IsMember = PickerIsMember.SelectedItem.ToString() == "Yes";
                }
               
                if (StackJoinMember.IsVisible)
                {
                    request.JoinMember = PickerJoinMember.SelectedItem.ToString() == "Yes";
                }

                // Public app data is synced after every registration attempt, successful or not.
                // The overlay is hidden only once both awaits finish.
                var response = await _userService.Register(request);
			    await _syncService.SyncPublicAppData();

                LoadingOverlay.IsVisible = false;

                if (response.Successful)
                {
                    // Login, OneSignal and analytics all use trimmed email text, and OneSignal
                    // also lowercases it. The analytics view name takes the form
                    // "email-usertype-Registered". The result of Login is not checked before the
                    // thank-you page replaces the main page.
                    await _userService.Login(EntryEmail.GetEntryText.Trim(), EntryPassword.GetEntryText.Trim());
                    OneSignal.Current.SyncHashedEmail(EntryEmail.GetEntryText.Trim().ToLower());
                    GoogleAnalytics.Current.Tracker.SendView(EntryEmail.GetEntryText.Trim() + "-" + PickerType.SelectedItem + "-Registered");

                    Application.Current.MainPage = new ThankYouPage();
                }
                else
                {
                    // The service's own message explains the failure, and the user stays on the
                    // form to retry.
                    await Application.Current.MainPage.DisplayAlert("Oops...", response.Message, "OK");
                }
        }

        /// <summary>
        /// Runs checks in a fixed order and stops at the first failure, so exactly one alert is
        /// shown. It returns true only when every check passes. The email and its confirmation must
        /// match exactly, including case.
        /// </summary>
        private async Task<bool> ValidateForm()
        {
            if (string.IsNullOrEmpty(EntryEmail.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please enter your email address", "OK");
                return false;
            }
            if (!EntryEmail.Text.ValidateEmail())
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please enter a valid email address", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(EntryConfirmEmail.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please re-type your email address", "OK");
                return false;
            }
            if (EntryEmail.Text != EntryConfirmEmail.Text)
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Email addresses do not match", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(EntryPassword.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please enter your new password", "OK");
                return false;
            }
            if (EntryPassword.Text.Length < 6)
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please enter a password that contains at least 6 characters", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(EntryFirstName.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please enter your first name", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(EntryLastName.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please enter your last name", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(EntryPhoneNumber.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please enter your phone number", "OK");
                return false;
            }
            // Index 0 is the prompt entry set by InitPage.
            if (PickerState.SelectedIndex == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please select your state", "OK");
                return false;
            }
            if (PickerType.SelectedIndex == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please select your type", "OK");
                return false;
            }
            // The membership answers are required only while their rows are shown, which
            // PickerTypeChanged and PickerIsMemberChanged decide.
            if (PickerIsMember.SelectedIndex == 0 && StackIsMember.IsVisible)
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please indicate if you are a lorsalix member", "OK");
                return false;
            }
            if (PickerJoinMember.SelectedIndex == 0 && StackJoinMember.IsVisible)
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please indicate if you are interested in joining the club", "OK");
                return false;
            }
            if (string.IsNullOrEmpty(EntryCompanyName.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please enter your company name", "OK");
                return false;
            }
            // Both the terms box and the age box must be checked; the terms check comes first.
            if (!CheckTC.IsChecked)
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "Please read and agree to the terms and conditions", "OK");
                return false;
            }
            if (!CheckAge.IsChecked)
            {
                await Application.Current.MainPage.DisplayAlert("Oops...", "You need to be at least 18 to play this game", "OK");
                return false;
            }

            return true;
        }
        
    }
}
