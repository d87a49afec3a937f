using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElsaVel.CustomUI;
using BusinessLogic;
using FFImageLoading.Forms;
using ElsaVel.Views;
using Autofac;
using System.Threading.Tasks;
using System.Collections;
using ElsaVel.Utils;
using Plugin.GoogleAnalytics;
using Plugin.GoogleAnalytics.Abstractions;
using Com.OneSignal;
using System.ComponentModel;

namespace ElsaVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountDetailsPage : ContentPage
    {
        private Hashtable _validationHastTable;
        private Dictionary<string, bool> _userPrivileges;

        public AccountDetailsPage()
        {
            InitializeComponent();

			#region Validation Logic
			_validationHastTable = new Hashtable ();
			EntryFirstName.Completed += new EventHandler (EntryFirstName_Completed);
			EntryFirstName.Unfocused += (sender, e) => EntryFirstName_Completed (sender, null);
			EntryLastName.Completed += new EventHandler (EntryLastName_Completed);
			EntryLastName.Unfocused += (sender, e) => EntryLastName_Completed (sender, null);
			EntryEmail.Completed += new EventHandler (EntryEmail_Completed);
			EntryEmail.Unfocused += (sender, e) => EntryEmail_Completed (sender, null);
			EntryConfirmEmail.Completed += new EventHandler (EntryConfirmEmail_Completed);
			EntryConfirmEmail.Unfocused += (sender, e) => EntryConfirmEmail_Completed (sender, null);
			EntryPassword.Completed += new EventHandler (EntryPassword_Completed);
			EntryPassword.Unfocused += (sender, e) => EntryPassword_Completed (sender, null);
			EntryPhoneNumber.Completed += new EventHandler (EntryPhoneNumber_Completed);
			EntryPhoneNumber.Unfocused += (sender, e) => EntryPhoneNumber_Completed (sender, null);
			PickerType.SelectedIndexChanged += new EventHandler (PickerType_SelectedIndexChanged);
			EntryMemberNumber.Completed += new EventHandler (EntryMemberNumber_Completed);
			EntryMemberNumber.Unfocused += (sender, e) => EntryMemberNumber_Completed (sender, null);
			EntryCompanyName.Completed += new EventHandler (EntryCompanyName_Completed);
			EntryCompanyName.Unfocused += (sender, e) => EntryCompanyName_Completed (sender, null);
			CheckTC.IsCheckedChanged += new EventHandler<CheckedChangedEventArgs> (CheckTC_IsCheckedChanged);
			CheckAge.IsCheckedChanged += new EventHandler<CheckedChangedEventArgs> (CheckAge_IsCheckedChanged);
			#endregion

			Utility.SetupBackButtonEvent (BackButton);
            var tapGestureRec = new TapGestureRecognizer();
            tapGestureRec.Tapped += TapGestureRec_Tapped;
            ButtonCreate.GestureRecognizers.Add(tapGestureRec);
		}

		#region Layout
		private void InitializeComponent ()
		{
			BackgroundImage = "login_bg";

			BackButton = new StackLayout {
				Spacing = 0,
				HeightRequest = 50,
				WidthRequest = 50,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			BackButton.Children.Add (new CachedImage {
				Source = "back_white",
				Aspect = Aspect.AspectFit,
				HeightRequest = 15,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand
			});

			var headerStack = new StackLayout {
				Spacing = 0,
				HeightRequest = 30,
				Margin = new Thickness (0, 30, 0, 0),
				Orientation = StackOrientation.Horizontal
			};
			headerStack.Children.Add (BackButton);
			headerStack.Children.Add (new CachedImage {
				Source = "loginlogo",
				Margin = new Thickness (-70, 0, 0, 0),
				Aspect = Aspect.AspectFit,
				HeightRequest = 30,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			});

			LabelAccountDetails = CreateLabel ("ACCOUNT DETAILS", 20, 30);
			LabelEmail = CreateLabel ("EMAIL ADDRESS *", 14, 30);
			EntryEmail = CreateEntry ();
			EntryEmail.Keyboard = Keyboard.Email;
			LabelConfirmEmail = CreateLabel ("CONFIRM EMAIL ADDRESS *", 14, 30);
			EntryConfirmEmail = CreateEntry ();
			EntryConfirmEmail.Keyboard = Keyboard.Email;
			LabelPassword = CreateLabel ("PASSWORD *", 14, 40);
			EntryPassword = CreateEntry ();
			EntryPassword.IsPassword = true;

			LabelPersonalDetails = CreateLabel ("PERSONAL DETAILS", 20, 60);
			LabelFirstName = CreateLabel ("FIRST NAME *", 14, 30);
			EntryFirstName = CreateEntry ();
			LabelLastName = CreateLabel ("LAST NAME *", 14, 40);
			EntryLastName = CreateEntry ();
			LabelPhoneNumber = CreateLabel ("PHONE NUMBER *", 14, 40);
			EntryPhoneNumber = CreateEntry ();

			LabelState = CreateLabel ("STATE *", 14, 40);
			PickerState = CreatePicker ("Select your state", "Select your state", "QLD", "NSW", "ACT", "VIC", "TAS", "SA", "NT", "WA");
			ImgStateArrow = CreateArrow ();
			StackState = CreatePickerStack (PickerState, ImgStateArrow);

			LabelType = CreateLabel ("USER TYPE *", 14, 40);
			PickerType = CreatePicker ("Select your type", "Select your user type", "Electrician", "Builders", "EcoXperts", "Staff", "Other");
			ImgTypeArrow = CreateArrow ();
			StackType = CreatePickerStack (PickerType, ImgTypeArrow);

			LabelIsMember = CreateLabel ("CLUB LORSALIX MEMBER *", 14, 40);
			LabelIsMember.IsVisible = false;
			PickerIsMember = CreatePicker ("Are you a Club Lorsalix Member", "Are you a club member", "Yes", "No");
			ImgIsMemberArrow = CreateArrow ();
			StackIsMember = CreatePickerStack (PickerIsMember, ImgIsMemberArrow);
			StackIsMember.IsVisible = false;

			LabelJoinMember = CreateLabel ("INTERESTED IN JOINING THE CLUB *", 14, 40);
			LabelJoinMember.IsVisible = false;
			PickerJoinMember = CreatePicker ("Interested in joining the Club?", "Interested in joining the club", "Yes", "No");
			ImgJoinMemberArrow = CreateArrow ();
			StackJoinMember = CreatePickerStack (PickerJoinMember, ImgJoinMemberArrow);
			StackJoinMember.IsVisible = false;

			LabelMemberNumber = CreateLabel ("WHAT IS YOUR CLUB LORSALIX MEMBER NUMBER?", 14, 40);
			LabelMemberNumber.IsVisible = false;
			EntryMemberNumber = CreateEntry ();
			EntryMemberNumber.IsVisible = false;

			LabelCompanyName = CreateLabel ("COMPANY NAME *", 14, 40);
			EntryCompanyName = CreateEntry ();

			CheckTC = new CheckBoxView ();
			ImageTCLabel = new CachedImage { Source = "terms", Aspect = Aspect.AspectFit };
			var termsRow = CreateCheckRow (CheckTC, ImageTCLabel);

			CheckAge = new CheckBoxView ();
			Image17Label = new CachedImage { Source = "age", Aspect = Aspect.AspectFit };
			var ageRow = CreateCheckRow (CheckAge, Image17Label);

			ButtonCreate = new CachedImage {
				Source = "button_create",
				Aspect = Aspect.AspectFit,
				HeightRequest = 50,
				Margin = new Thickness (0, 60, 0, 0),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			var innerStack = new StackLayout { Spacing = 0, Padding = new Thickness (15) };
			foreach (var view in new View[] {
				headerStack, LabelAccountDetails,
				LabelEmail, EntryEmail, LabelConfirmEmail, EntryConfirmEmail, LabelPassword, EntryPassword,
				LabelPersonalDetails, LabelFirstName, EntryFirstName, LabelLastName, EntryLastName,
				LabelPhoneNumber, EntryPhoneNumber, LabelState, StackState, LabelType, StackType,
				LabelIsMember, StackIsMember, LabelJoinMember, StackJoinMember,
				LabelMemberNumber, EntryMemberNumber, LabelCompanyName, EntryCompanyName,
				termsRow, ageRow, ButtonCreate
			})
				innerStack.Children.Add (view);

			ScrollViewMain = new ScrollView {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Content = innerStack
			};

			LoadingOverlay = new ElsaVel.Views.LoadingOverlay { IsVisible = false };

			var rootLayout = new RelativeLayout ();
			rootLayout.Children.Add (ScrollViewMain,
				Constraint.Constant (0),
				Constraint.Constant (0),
				Constraint.RelativeToParent (parent => parent.Width),
				Constraint.RelativeToParent (parent => parent.Height));
			rootLayout.Children.Add (LoadingOverlay,
				Constraint.Constant (0),
				Constraint.Constant (0),
				Constraint.RelativeToParent (parent => parent.Width),
				Constraint.RelativeToParent (parent => parent.Height));

			Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope ();
			Xamarin.Forms.Internals.NameScope.SetNameScope (this, nameScope);
			var namedElements = new Dictionary<string, object> {
				{ "ScrollViewMain", ScrollViewMain },
				{ "BackButton", BackButton },
				{ "LabelAccountDetails", LabelAccountDetails },
				{ "LabelEmail", LabelEmail },
				{ "EntryEmail", EntryEmail },
				{ "LabelConfirmEmail", LabelConfirmEmail },
				{ "EntryConfirmEmail", EntryConfirmEmail },
				{ "LabelPassword", LabelPassword },
				{ "EntryPassword", EntryPassword },
				{ "LabelPersonalDetails", LabelPersonalDetails },
				{ "LabelFirstName", LabelFirstName },
				{ "EntryFirstName", EntryFirstName },
				{ "LabelLastName", LabelLastName },
				{ "EntryLastName", EntryLastName },
				{ "LabelPhoneNumber", LabelPhoneNumber },
				{ "EntryPhoneNumber", EntryPhoneNumber },
				{ "LabelState", LabelState },
				{ "StackState", StackState },
				{ "PickerState", PickerState },
				{ "ImgStateArrow", ImgStateArrow },
				{ "LabelType", LabelType },
				{ "StackType", StackType },
				{ "PickerType", PickerType },
				{ "ImgTypeArrow", ImgTypeArrow },
				{ "LabelIsMember", LabelIsMember },
				{ "StackIsMember", StackIsMember },
				{ "PickerIsMember", PickerIsMember },
				{ "ImgIsMemberArrow", ImgIsMemberArrow },
				{ "LabelJoinMember", LabelJoinMember },
				{ "StackJoinMember", StackJoinMember },
				{ "PickerJoinMember", PickerJoinMember },
				{ "ImgJoinMemberArrow", ImgJoinMemberArrow },
				{ "LabelMemberNumber", LabelMemberNumber },
				{ "EntryMemberNumber", EntryMemberNumber },
				{ "LabelCompanyName", LabelCompanyName },
				{ "EntryCompanyName", EntryCompanyName },
				{ "CheckTC", CheckTC },
				{ "ImageTCLabel", ImageTCLabel },
				{ "CheckAge", CheckAge },
				{ "Image17Label", Image17Label },
				{ "ButtonCreate", ButtonCreate },
				{ "LoadingOverlay", LoadingOverlay }
			};
			foreach (var namedElement in namedElements)
				nameScope.RegisterName (namedElement.Key, namedElement.Value);

			Content = rootLayout;
		}

		Label CreateLabel (string text, double fontSize, double marginTop)
		{
			var label = new Label {
				Text = text,
				TextColor = Color.White,
				FontSize = fontSize,
				HeightRequest = 30,
				Margin = new Thickness (0, marginTop, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			label.SetBinding (Label.FontFamilyProperty, "Fonts.BrandonGrotesqueBold");
			return label;
		}

		CustomEntryView CreateEntry ()
		{
			return new CustomEntryView {
				FontSize = 20,
				TextColor = Color.White,
				HeightRequest = 40,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
		}

		CustomPicker CreatePicker (string title, params string[] items)
		{
			var picker = new CustomPicker {
				TextColor = Color.White,
				Title = title,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			foreach (var item in items)
				picker.Items.Add (item);
			return picker;
		}

		Image CreateArrow ()
		{
			return new Image {
				Source = "arrow_down_white",
				Aspect = Aspect.AspectFit,
				HeightRequest = 11,
				HorizontalOptions = LayoutOptions.End
			};
		}

		StackLayout CreatePickerStack (CustomPicker picker, Image arrow)
		{
			var stack = new StackLayout {
				Spacing = 0,
				Padding = new Thickness (15, 0, 15, 0),
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			stack.Children.Add (picker);
			stack.Children.Add (arrow);
			return stack;
		}

		RelativeLayout CreateCheckRow (CheckBoxView check, CachedImage labelImage)
		{
			var row = new RelativeLayout {
				HeightRequest = 35,
				Margin = new Thickness (0, 15, 0, 0)
			};
			row.Children.Add (check,
				Constraint.Constant (0),
				Constraint.Constant (0),
				Constraint.RelativeToParent (parent => parent.Width * 0.15),
				Constraint.RelativeToParent (parent => parent.Height));
			row.Children.Add (labelImage,
				Constraint.RelativeToParent (parent => parent.Width * 0.18),
				Constraint.Constant (0),
				Constraint.RelativeToParent (parent => parent.Width * 0.82),
				Constraint.RelativeToParent (parent => parent.Height));
			return row;
		}
		#endregion

        void TapGestureRec_Tapped(object sender, EventArgs e)
        {
            new Action(async () =>
            {
                if (Validation())
                {      
					GAService.GetInstance().TrackAppEvent(TrackingConstants.GA_CATEGORY_DESTINY_ACCT, TrackingConstants.GA_DESTINY_ACCT_GTM_ACCT_DEATIL_SAVE_BUTT, "");

                    LoadingOverlay.IsVisible = true;
                    App.Settings.UserModel.Email = EntryEmail.Text;
                    App.Settings.UserModel.Password = EntryPassword.Text;
                    App.Settings.UserModel.FirstName = EntryFirstName.Text;
                    App.Settings.UserModel.LastName = EntryLastName.Text;

                    App.Settings.UserModel.PhoneNumber = EntryPhoneNumber.Text;
                    App.Settings.UserModel.UserStateCode = Utility.GetUserState(PickerState.SelectedIndex);
                    if (PickerIsMember.SelectedIndex == 0)
                    {
                        App.Settings.UserModel.MemberNumber = "-1";
                        EntryMemberNumber.Text = "-1";
                    }
                    else
                        App.Settings.UserModel.MemberNumber = EntryMemberNumber.Text;


                    App.Settings.UserModel.UserType = Utility.GetUserType(PickerType.SelectedIndex);
                    App.Settings.UserModel.CompanyName = EntryCompanyName.Text;

                    App.Settings.UserModel.UserPrivilege = _userPrivileges;

                    Account accountHandler = new Account();
                    var updateProfileModel = await accountHandler.UpdateAccountDetails(App.Settings.UserModel);

                    if (updateProfileModel.IsSuccess)
                    {
                        OneSignal.Current.SendTag("Role", Utility.GetUserType(PickerType.SelectedIndex));
                        GAService.GetInstance().TrackAppEvent(TrackingConstants.GA_CATEGORY_DESTINY_ACCT, TrackingConstants.GA_DESTINY_ACCT_GTM_ACCT_DEATIL_SAVE_BUTT_SUCC, "");
                        DependencyService.Get<IAppStateManager>().SetInfo("Update", "");
                        		
						var appModel = App.Container.Resolve<IAppModel>();
						Task.Factory.StartNew(() =>
						{
							try
							{
								Account accountService = new Account();
								var getUserDetailsModel = accountService.GetUserDetails(appModel.Settings.UserModel.Email);
								if (getUserDetailsModel != null && getUserDetailsModel.UserModel != null)
								{
									appModel.Settings.UserModel = getUserDetailsModel.UserModel;
									appModel.Settings.UserBadgeCount = getUserDetailsModel.AccountBadgeCount.NewBadgeCount;
								}
							}
							catch (Exception ex)
							{
							}
						});
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAlert("", updateProfileModel.Message, "OK");
                        });
                    }
                    LoadingOverlay.IsVisible = false;
                }
            })();         
        }

        void LabelModifyProfile_BeforeClick(string name)
        {
            new Action(async () =>
            {
                GAService.GetInstance().TrackAppEvent(TrackingConstants.GA_CATEGORY_DESTINY_ACCT, TrackingConstants.GA_DESTINY_ACCT_GTM_MYACCO_MODIFY_PROFILE_BUTT, "");

                Button_ManageAccount_Tapped();
            })();
        }

        void Button_ManageAccount_Tapped()
        {
            GAService.GetInstance().TrackAppEvent(TrackingConstants.GA_CATEGORY_DESTINY_ACCT, TrackingConstants.GA_DESTINY_ACCT_GTM_ACCT_DEATIL_CREATE_ACCT_BUTT, "");
            if (String.IsNullOrEmpty(EntryPassword.Text))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("", ElsaVel.Resx.AppResources.Validation_Password, "OK");
                });
                return;
            }

            App.Settings.UserModel.PhoneNumber = "+61" + (EntryPhoneNumber.Text.Substring(1));

            var intent = DependencyService.Get<IAppStateManager>().GetPath(this);
            DependencyService.Get<IAppStateManager>().SetActiveScreen("AWST", "Register1Page");
            DependencyService.Get<IAppStateManager>().SetInfo("BackFromAddContact", intent);
            DependencyService.Get<IAppStateManager>().SetInfo(App.Settings.UserModel);

            DependencyService.Get<IAppStateManager>().GotoPath(this, "AWST/Register1Page", App.Settings.UserModel);
        }


		#region Validation Logic
		bool Validation ()
		{
			bool isvalidated = true;
			if (_validationHastTable.Contains (EntryFirstName.Id)) {
				isvalidated = false;
			}
			if (_validationHastTable.Contains (EntryLastName.Id)) {
				isvalidated = false;
			}
			if (_validationHastTable.Contains (EntryEmail.Id)) {
				isvalidated = false;
			}
			if (_validationHastTable.Contains (EntryConfirmEmail.Id)) {
				isvalidated = false;
			}
			if (_validationHastTable.Contains (EntryPassword.Id)) {
				isvalidated = false;
			}
			if (_validationHastTable.Contains (EntryPhoneNumber.Id)) {
				isvalidated = false;
			}
			if (_validationHastTable.Contains (EntryMemberNumber.Id)) {
				isvalidated = false;
			}
			if (_validationHastTable.Contains (EntryCompanyName.Id)) {
				isvalidated = false;
			}
			if (_validationHastTable.Contains (PickerType.Id) && PickerType.SelectedIndex > 0) {
				isvalidated = false;
			}
			return isvalidated;
		}

		void CheckBoxValidation ()
		{
			if (CheckTC.IsChecked) {
				if (_validationHastTable.Contains ("Check_T&C")) {
					_validationHastTable.Remove ("Check_T&C");
				}
			} else {
				if (!_validationHastTable.Contains ("Check_T&C")) {
					_validationHastTable.Add ("Check_T&C", FlaggedEntryInputType.NotChecked);
				}
			}
			if (CheckAge.IsChecked) {
				if (_validationHastTable.Contains ("Check_Age")) {
					_validationHastTable.Remove ("Check_Age");
				}
			} else {
				if (!_validationHastTable.Contains ("Check_Age")) {
					_validationHastTable.Add ("Check_Age", FlaggedEntryInputType.NotChecked);
				}
			}
			SetValidattionControls (false);
		}

		void SetValidattionControls (bool falg)
		{
			foreach (View child in ((StackLayout)((StackLayout)Content).FindByName ("InnerStackLayout")).Children) {
				foreach (View innerChild in ((StackLayout)child).Children) {
					if (innerChild.ClassId == "true") {
						innerChild.ClassId = Guid.NewGuid ().ToString ();
						if (innerChild.GetType () == typeof(Entry))
							((Entry)innerChild).Completed += (object sender, EventArgs e) => {
								_validationHastTable.Add (((Entry)sender).Id, (sender == null) ? FlaggedEntryInputType.Focused : FlaggedEntryInputType.Filled);
								SetValidattionControls (false);
							};
						else
							((Picker)innerChild).SelectedIndexChanged += (object sender, EventArgs e) => {
								_validationHastTable.Add (((Picker)sender).Id, (sender == null) ? FlaggedEntryInputType.Focused : FlaggedEntryInputType.Filled);
								SetValidattionControls (false);
							};
						if (_validationHastTable.ContainsKey (innerChild.ClassId)) {
							if (((FlaggedEntryInputType)_validationHastTable [innerChild.ClassId]) == FlaggedEntryInputType.Focused) {
								if (innerChild.GetType () == typeof(Entry))
									((Entry)innerChild).Focus ();
								else
									((Picker)innerChild).Focus ();
							} else if (((FlaggedEntryInputType)_validationHastTable [innerChild.ClassId]) == FlaggedEntryInputType.Filled) {
								if (innerChild.GetType () == typeof(Entry))
									((Entry)innerChild).Unfocus ();
							} else
								((FlaggedEntryInputType)_validationHastTable [innerChild.ClassId]).SetInputControlStyle (innerChild);
						} else
							FlaggedEntryInputType.Required.SetInputControlStyle (innerChild);
					}
				}
			} 
		}

		private void EntryFirstName_Completed (object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty (EntryFirstName.Text))
				_validationHastTable.Add (sender.ToString (), (sender == null) ? FlaggedEntryInputType.Unknown : FlaggedEntryInputType.Required);
			else
				_validationHastTable.Add (sender.ToString (), (sender == null) ? FlaggedEntryInputType.Unknown : FlaggedEntryInputType.Filled);
			SetValidattionControls (false);
		}

		private void EntryLastName_Completed (object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty (EntryLastName.Text))
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Required);
			else
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Filled);
			SetValidattionControls (false);
		}

		private void EntryEmail_Completed (object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty (EntryEmail.Text))
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Required);
			else 
				if (!Utility.IsEmailValid (EntryEmail.Text))
					_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.FormatError);
				else
					_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Filled);
			SetValidattionControls (false);
		}

		private void EntryConfirmEmail_Completed (object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty (EntryConfirmEmail.Text))
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Required);
			else 
				if (!Utility.IsEmailValid (EntryConfirmEmail.Text))
					_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.FormatError);
				else
					if (EntryEmail.Text != EntryConfirmEmail.Text)
						_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Mismatch);
					else
						_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Filled);
			SetValidattionControls (false);
		}

		private void EntryPassword_Completed (object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty (EntryPassword.Text))
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Required);
			else
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Filled);
			SetValidattionControls (false);
		}

		private void EntryPhoneNumber_Completed (object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty (EntryPhoneNumber.Text)) {
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Required);
			} else if (!IsPhoneValid (EntryPhoneNumber.Text)) {
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.FormatError);
			} else {
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Filled);
			}
			SetValidattionControls (false);
		}

		private void PickerType_SelectedIndexChanged (object sender, EventArgs e)
		{
			if (((Picker)sender).SelectedIndex <= 0) {
				_validationHastTable.Add (((Picker)sender).Id, (sender == null) ? FlaggedEntryInputType.Required : FlaggedEntryInputType.Filled);
			}
			if (((Picker)sender).SelectedIndex == 1) {
				((StackLayout)PickerIsMember.Parent).IsVisible = true;
				((Label)PickerIsMember.Parent.FindByName ("LabelIsMember")).IsVisible = true;
			} else {
				((StackLayout)PickerIsMember.Parent).IsVisible = false;
				((Label)PickerIsMember.Parent.FindByName ("LabelIsMember")).IsVisible = false;
			}
			SetValidattionControls (false);
		}

		private void EntryMemberNumber_Completed (object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty (EntryMemberNumber.Text)) {
				if (PickerIsMember.SelectedIndex == 1)
					if (_validationHastTable.Contains (sender.ToString ()))
						_validationHastTable.Remove (sender.ToString ());
					else
						_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Required);
			}
			SetValidattionControls (false);
		}

		private void EntryCompanyName_Completed (object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty (EntryCompanyName.Text))
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Required);
			else
				_validationHastTable.Add (sender.ToString (), FlaggedEntryInputType.Filled);
			SetValidattionControls (false);
		}

		void CheckBox_Age_Tapped (string value)
		{
			CheckAge.IsChecked = !CheckAge.IsChecked;
		}

		void CheckBox_TC_Tapped (string value)
		{
			CheckTC.IsChecked = !CheckTC.IsChecked;
		}

		void CheckTC_IsCheckedChanged (object sender, CheckedChangedEventArgs e)
		{
			CheckBoxValidation ();
		}

		void CheckAge_IsCheckedChanged (object sender, CheckedChangedEventArgs e)
		{
			CheckBoxValidation ();
		}

		void Label_Click (string value)
		{
			StackLabelTermCondition_Tapped (value);
		}

		void Label17_Click (string value)
		{
			Label17_Tapped (value);
		}
		#endregion
	}
}
