/*
 * Lets a signed-in player view their name and email and change their password. Each time the view
 * is attached to a parent, InitPage configures the enclosing MainPage's navigation and fills the
 * read-only profile fields from the locally synced personal data. The button handler validates the
 * three password entries first, then checks connectivity while a loading spinner is shown through
 * MessagingCenter, and finally sends the change to the user service. The outcome is reported with
 * an alert.
 */
using Autofac;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models.Request;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.Constants;
using ElsaVel.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElsaVel.Views
{
	[XamlCompilation( XamlCompilationOptions.Compile )]
	public partial class ProfileEditView : ContentView
	{
		private readonly IReachability _reachability;
		private readonly IRoundService _roundService;
		private readonly IUserService _userService;
		private readonly ISyncService _syncService;

		private BusinessLogic.Models.Response.PersonalInfo _personal;

		public ProfileEditView()
		{
			InitializeComponent();

			//Provides the color and font properties bound in the layout. DO NOT REMOVE
			BindingContext = new BindableProperties();

			// The services are resolved once here and kept in fields for the life of the view.
			using( ILifetimeScope scope = AppContainer.Container.BeginLifetimeScope() )
			{
				_reachability = scope.Resolve<IReachability>();
				_roundService = scope.Resolve<IRoundService>();
				_userService = scope.Resolve<IUserService>();
				_syncService = scope.Resolve<ISyncService>();
			}
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			// A null Parent means the view was detached, so there is nothing to fill in.
			if( Parent == null )
			{
				return;
			}

			InitPage();
		}

		public void InitPage()
		{
			// If no MainPage ancestor is found, the null-conditional call skips navigation setup
			// but the fields are still filled.
			MainPage mainPage = XamarinElement.FindParentElement<MainPage>( this );
			mainPage?.SetNavigation( true, Color.FromHex( Colors.DARKBLUE ),
				Color.White, Color.FromHex( Colors.DARKBLUE ),
				BusinessLogic.Enums.MainPageFooter.Settings, new ProfileView(), BusinessLogic.Enums.BackButtonType.Default, true );

			_personal = _syncService.GetPersonalAppData();

			BusinessLogic.Models.Response.Player player = _personal.Data.Player;

			LabelName.Text = $"{player.FirstName} {player.LastName}";
			LabelShortName.Text = player.ShortName;

			EntryFirstName.Text = player.FirstName;
			// Name and email come from the synced player record and cannot be edited here.
			// EntryEmail.Text is later sent as the account identifier.
			EntryFirstName.IsEnabled = false;

			EntryLastName.Text = player.LastName;
			EntryLastName.IsEnabled = false;

			EntryEmail.Text = player.Email;
			EntryEmail.IsEnabled = false;
		}

		/// <summary>
		/// The checks run in order, and only the first failing one shows an alert. For example, a
		/// 5-character new password stops at the length check and is never compared with the
		/// confirmation.
		/// </summary>
		private async Task<bool> ValidateForm()
		{
			if( string.IsNullOrEmpty( EntryCurrentPassword.Text ) )
			{
				await Application.Current.MainPage.DisplayAlert( "Oops...", "Please enter your current password", "OK" );
				return false;
			}

			if( string.IsNullOrEmpty( EntryNewPassword.Text ) )
			{
				await Application.Current.MainPage.DisplayAlert( "Oops...", "Please enter your new password", "OK" );
				return false;
			}

			if( EntryNewPassword.Text.Length < 6 )
			{
				await Application.Current.MainPage.DisplayAlert( "Oops...", "Please enter a password that contains at least 6 characters", "OK" );
				return false;
			}

			if( string.IsNullOrEmpty( EntryConfirmNewPassword.Text ) )
			{
				await Application.Current.MainPage.DisplayAlert( "Oops...", "Please re-type your new password", "OK" );
				return false;
			}

			// This is an exact, case-sensitive comparison, so "Secret1" and "secret1" do not
			// match.
			if( EntryConfirmNewPassword.Text != EntryNewPassword.Text )
			{
				await Application.Current.MainPage.DisplayAlert( "Oops...", "Passwords don't match", "OK" );
				return false;
			}

			return true;
		}

		private async void Button_OnClicked( object sender, EventArgs e )
		{
			if( !await ValidateForm() )
			{
				return;
			}

			MessagingCenter.Send<object>( this, "ShowLoadingSpinner" );

			// The spinner is hidden before the alert so it does not stay over the dialog.
			if( !_reachability.IsHostReachable( null ) )
			{
				MessagingCenter.Send<object>( this, "HideLoadingSpinner" );
				await Application.Current.MainPage.DisplayAlert( "Oops...", "Unable to connect to the internet. Please check that wifi or mobile data is enabled.", "OK" );
				return;
			}

			UpdatePasswordRequest request = new UpdatePasswordRequest
			{
				Email = EntryEmail.Text,
				Password = EntryCurrentPassword.Text.Trim(),
				NewPassword = EntryNewPassword.Text.Trim()
			};

			BusinessLogic.Models.Response.LoginResponse response = await _userService.UpdatePassword( request );

			// The spinner is hidden after the call returns, whether or not it succeeded.
			MessagingCenter.Send<object>( this, "HideLoadingSpinner" );
			if( response.Successful )
			{
				await Application.Current.MainPage.DisplayAlert( "Success", "Password has been changed", "OK" );

				// The fields are cleared only on success, so after a failure the user can correct
				// them and retry.
				EntryCurrentPassword.Text = "";
				EntryNewPassword.Text = "";
				EntryConfirmNewPassword.Text = "";
			}
			else
			{
				await Application.Current.MainPage.DisplayAlert( "Oops...", response.Message, "OK" );
			}
		}
	}
}
