/*
 * Builds the account-details registration page entirely in code: a header with a back arrow and
 * logo, labelled entry fields, four pickers each paired with a down arrow, two checkbox rows and
 * an image used as the create button. InitializeComponent calls the small Create helpers in
 * display order so each kind of control shares one style. It stacks the views in a padded column
 * inside a scroll view and lays a hidden loading overlay over it at the same size. It then
 * registers every field in a name scope on the page so name lookups return these instances. The
 * club-related labels, pickers and member-number entry start hidden, and nothing here makes them
 * visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElsaVel.CustomUI;
using FFImageLoading.Forms;
using ElsaVel.Views;
using Autofac;
using System.Threading.Tasks;
using System.Collections;
using ElsaVel.Utils;
using Plugin.GoogleAnalytics;
using Com.OneSignal;
using System.ComponentModel;

namespace ElsaVel
{
    public partial class AccountDetailsPage : ContentPage
    {
		private ScrollView ScrollViewMain;
		private StackLayout BackButton, StackState, StackType, StackIsMember, StackJoinMember;
		private Label LabelAccountDetails, LabelEmail, LabelConfirmEmail, LabelPassword, LabelPersonalDetails, LabelFirstName, LabelLastName,
			LabelPhoneNumber, LabelState, LabelType, LabelIsMember, LabelJoinMember, LabelMemberNumber, LabelCompanyName;
		private CustomEntryView EntryEmail, EntryConfirmEmail, EntryPassword, EntryFirstName, EntryLastName, EntryPhoneNumber, EntryMemberNumber, EntryCompanyName;
		private CustomPicker PickerState, PickerType, PickerIsMember, PickerJoinMember;
		private Image ImgStateArrow, ImgTypeArrow, ImgIsMemberArrow, ImgJoinMemberArrow;
		private CheckBoxView CheckTC, CheckAge;
		/// <summary>
		/// ButtonCreate is an image, not a Button, so any tap handling has to be attached to it
		/// elsewhere.
		/// </summary>
		private CachedImage ImageTCLabel, ImageAgeLabel, ButtonCreate;
		private LoadingOverlay LoadingOverlay;

		#region Layout
		private void InitializeComponent ()
		{
			BackgroundImage = "login_bg";

			// The 50 by 50 stack gives the 15-high back arrow a larger box to sit in; no tap
			// handling is attached in this code.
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
			// The negative left margin pulls the logo left over the space the 50-wide back button
			// takes, so it sits nearer the page centre than it would if centred only in the space
			// beside the button.
			headerStack.Children.Add (new CachedImage {
				Source = "loginlogo",
				Margin = new Thickness (-70, 0, 0, 0),
				Aspect = Aspect.AspectFit,
				HeightRequest = 30,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			});

			// The second argument is the font size and the third the top margin: 20 is used for
			// section headings and 14 for field labels.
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
			// The first string becomes the picker title, and every later string becomes an item,
			// so the prompt text is item 0. A real state starts at index 1: QLD is 1 and WA is 8.
			PickerState = CreatePicker ("Select your state", "Select your state", "QLD", "NSW", "ACT", "VIC", "TAS", "SA", "NT", "WA");
			ImgStateArrow = CreateArrow ();
			StackState = CreatePickerStack (PickerState, ImgStateArrow);

			LabelType = CreateLabel ("USER TYPE *", 14, 40);
			// Item 0 is again the prompt, so Electrician is index 1 and Other is index 5.
			PickerType = CreatePicker ("Select your type", "Select your user type", "Electrician", "Builders", "EcoXperts", "Staff", "Other");
			ImgTypeArrow = CreateArrow ();
			StackType = CreatePickerStack (PickerType, ImgTypeArrow);

			LabelIsMember = CreateLabel ("CLUB LORSALIX MEMBER *", 14, 40);
			// The label and its picker stack are hidden separately, so showing this question means
			// setting both LabelIsMember and StackIsMember visible.
			LabelIsMember.IsVisible = false;
			// Yes is index 1 and No is index 2, because the prompt occupies index 0.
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

			// This member-number label and its entry both start hidden and have to be shown
			// together.
			LabelMemberNumber = CreateLabel ("WHAT IS YOUR CLUB LORSALIX MEMBER NUMBER?", 14, 40);
			LabelMemberNumber.IsVisible = false;
			EntryMemberNumber = CreateEntry ();
			EntryMemberNumber.IsVisible = false;

			LabelCompanyName = CreateLabel ("COMPANY NAME *", 14, 40);
			EntryCompanyName = CreateEntry ();

			CheckTC = new CheckBoxView ();
			ImageTCLabel = new CachedImage { Source = "terms", Aspect = Aspect.AspectFit };
			// Each consent row pairs a checkbox with an image that holds the label text.
			var termsRow = CreateCheckRow (CheckTC, ImageTCLabel);

			CheckAge = new CheckBoxView ();
			ImageAgeLabel = new CachedImage { Source = "age", Aspect = Aspect.AspectFit };
			var ageRow = CreateCheckRow (CheckAge, ImageAgeLabel);

			ButtonCreate = new CachedImage {
				Source = "button_create",
				Aspect = Aspect.AspectFit,
				HeightRequest = 50,
				Margin = new Thickness (0, 60, 0, 0),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			var innerStack = new StackLayout { Spacing = 0, Padding = new Thickness (15) };
			// The array order is the on-screen order from top to bottom. Hidden views stay in the
			// stack but take no space until they are made visible.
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

			// The overlay starts hidden so it does not cover the form until it is shown.
			LoadingOverlay = new ElsaVel.Views.LoadingOverlay { IsVisible = false };

			// Both children get the full parent bounds. The overlay is added second, so it is
			// drawn above the scroll view when it is visible.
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

			// Setting a name scope on the page lets FindByName on the page resolve these
			// code-built controls the same way it would for named XAML elements.
			Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope ();
			Xamarin.Forms.Internals.NameScope.SetNameScope (this, nameScope);
			// Each key matches its field name. A repeated key makes the dictionary initializer
			// throw, and a control left out of this list cannot be found by name.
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
				{ "ImageAgeLabel", ImageAgeLabel },
				{ "ButtonCreate", ButtonCreate },
				{ "LoadingOverlay", LoadingOverlay }
			};
			foreach (var namedElement in namedElements)
				nameScope.RegisterName (namedElement.Key, namedElement.Value);

			// Content is assigned only after the whole tree and the name scope are ready.
			Content = rootLayout;
		}

		/// <summary>
		/// Every label has a fixed height of 30 and fills the width, so long text such as the
		/// member-number question must fit in that height.
		/// </summary>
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
			// The font family is bound to a path on the label's BindingContext, so the brand font
			// applies only once a context exposing Fonts.BrandonGrotesqueBold is in place; until
			// then the default font shows.
			label.SetBinding (Label.FontFamilyProperty, "Fonts.BrandonGrotesqueBold");
			return label;
		}

		/// <summary>
		/// All eight entries share this white, size-20, 40-high style. Callers change only the
		/// keyboard, password mode or visibility afterwards.
		/// </summary>
		CustomEntryView CreateEntry ()
		{
			return new CustomEntryView {
				FontSize = 20,
				TextColor = Color.White,
				HeightRequest = 40,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
		}

		/// <summary>
		/// The items are added in argument order, so an item's index equals its position in the
		/// params list.
		/// </summary>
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

		/// <summary>
		/// The picker starts and expands while the arrow is set to End, which keeps the arrow at
		/// the right edge inside the 15-unit side padding.
		/// </summary>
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

		/// <summary>
		/// The checkbox gets the left 15% of the row, and the label image starts at 18% and is 82%
		/// wide, so it reaches the right edge. On a 300-wide row, the box spans 0 to 45 and the
		/// image spans 54 to 300, leaving a 9-unit gap.
		/// </summary>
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
	}
}
