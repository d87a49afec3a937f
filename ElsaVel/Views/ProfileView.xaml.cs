/*
 * Shows the signed-in player's profile: the name, the short name and a grid of earned trophies,
 * with links to the terms and privacy pages, an edit button and sign-out. The constructor resolves
 * the services from the app container, then reads personal data once to build the trophy rows. The
 * navigation bar and the link taps are wired in OnParentSet, once a parent exists so the hosting
 * MainPage can be found. Trophy taps, the edit button and the links all open further views through
 * that stored MainPage, so _parent must be set before any of them run.
 */
using System;
using Autofac;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Models;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElsaVel.Constants;
using ElsaVel.BusinessLogic.Models.Response;
using ElsaVel.Utils;
using System.Collections.Generic;
using ElsaVel.CustomUI;

namespace ElsaVel.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileView
	{
		/// <summary>
		/// Found in SetEvents and null until the view is first attached; every tap handler opens
		/// views through it.
		/// </summary>
		private MainPage _parent;
		private readonly IReachability _reachability;
		private readonly IUserService _userService;
		private readonly ISyncService _syncService;

		public ProfileView()
		{
			InitializeComponent();

			using (var scope = AppContainer.Container.BeginLifetimeScope())
			{
				_reachability = scope.Resolve<IReachability>();
				_userService = scope.Resolve<IUserService>();
				_syncService = scope.Resolve<ISyncService>();
			}

			BindingContext = new BindableProperties();
			BindingTrophies();
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			SetEvents();
		}
		void SetEvents()
		{
			// OnParentSet also runs when the view is detached, and with no parent there is no
			// MainPage to find.
			if (Parent == null)
				return;
			// Read on each attach and captured by the lambdas below, so the links open the values
			// present when the view was attached.
			var appModel = _syncService.GetPublicAppData();

			_parent = this.FindParentElement<MainPage>();
			_parent.SetNavigation(false, Color.FromHex(Colors.DARKBLUE), Color.White, Color.FromHex(Colors.DARKBLUE), MainPageFooter.TimerAndProgress, null, BackButtonType.None, true);
			// Clearing first keeps repeated attaches from stacking recognizers, which would open
			// the page once per stacked recognizer on a single tap.
			TermWrapper.GestureRecognizers.Clear();
			TermWrapper.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(() =>
				{
					// Switches the bar to the light style with the navigation footer and a back
					// button before the external page opens.
					_parent.SetNavigation(true, Color.White, Color.FromHex(Colors.MAINGREEN), Color.White, MainPageFooter.Navigation, this, BackButtonType.SecondBack, true);
					_parent.OpenView(new ExternalPageView(appModel.TermsAndConditions, this));
				})
			});
			PolicyWrapper.GestureRecognizers.Clear();
			PolicyWrapper.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(() =>
				{
					_parent.SetNavigation(true, Color.White, Color.FromHex(Colors.MAINGREEN), Color.White, MainPageFooter.Navigation, this, BackButtonType.SecondBack, true);
					_parent.OpenView(new ExternalPageView(appModel.PrivacyPolicy, this));
				})
			});


		}

		private void BindingTrophies()
		{

			var user = _syncService.GetPersonalAppData();
			var player = user.Data.Player;
			LabelName.Text = $"{player.FirstName.ToUpper()} {player.LastName.ToUpper()}";
			LabelShortName.Text = player.ShortName;

			// Each flag is nullable, and only a flag that has a value and is true adds an entry,
			// so null and false both leave the trophy out. The order of these checks is the
			// display order.
			var trophies = new List<TropyBindingModel>();
			if (user.Data.Player.TrophyLeader10.HasValue)
			{
				if(user.Data.Player.TrophyLeader10.Value)
					trophies.Add(new TropyBindingModel{Filename = "trophy_leader_10",TrophyType = TrophyType.Club10});
			}

			if (user.Data.Player.TrophyLeader50.HasValue)
			{
				if (user.Data.Player.TrophyLeader50.Value)
					trophies.Add(new TropyBindingModel { Filename = "trophy_leader_50", TrophyType = TrophyType.Club50 });
			}
			if (user.Data.Player.TrophyLeader100.HasValue)
			{
				if (user.Data.Player.TrophyLeader100.Value)
					trophies.Add(new TropyBindingModel { Filename = "trophy_leader_100", TrophyType = TrophyType.Club100 });
			}
			if (user.Data.Player.TrophyPoints150.HasValue)
			{
				if (user.Data.Player.TrophyPoints150.Value)
					trophies.Add(new TropyBindingModel { Filename = "trophy_commet", TrophyType = TrophyType.Unstoppable });
			}
			if (user.Data.Player.TrophyMadePicks.HasValue)
			{
				if (user.Data.Player.TrophyMadePicks.Value)
					trophies.Add(new TropyBindingModel { Filename = "trophy_homework", TrophyType = TrophyType.Homework });
			}
			if (user.Data.Player.TrophyConsectiveWin2.HasValue)
			{
				if (user.Data.Player.TrophyConsectiveWin2.Value)
					trophies.Add(new TropyBindingModel { Filename = "trophy_astronaut", TrophyType = TrophyType.Astronant });
			}
			if (user.Data.Player.TrophyConsectiveWin3.HasValue)
			{
				if (user.Data.Player.TrophyConsectiveWin3.Value)
					trophies.Add(new TropyBindingModel { Filename = "trophy_octopus", TrophyType = TrophyType.Octorus });
			}

			var count = trophies.Count;
			// Rows of three, where count >= i + 2 means index i + 1 exists. For example, with
			// count 4 the first row gets trophies 0 to 2, and the second row (i = 3) gets trophy 3
			// and two nulls, which BuildImage turns into empty placeholders.
			for (int i = 0; i < count; i += 3)
			{
				BindingTrophy(trophies[i], count >= i + 2 ? trophies[i + 1] : null, count >= i + 3 ? trophies[i + 2] : null);
			}

			// With no true flags no rows were added, so this message takes their place.
			if (count == 0)
			{
				
				var messageLabel = new Label()
				{
					Margin = new Thickness(10,0,10,0),
					Text = "You have not yet earned any trophies",
					FontFamily = new Fonts().BrandonGrotesqueMedium,
					FontSize = 15
				};
				TrophiesWrapper.Children.Add(messageLabel);

			}
		}

		private void BindingTrophy(TropyBindingModel t1, TropyBindingModel t2, TropyBindingModel t3)
		{
			var wrapper = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill

			};

			// One recognizer is shared by the three images of a row, and the handler tells them
			// apart by sender.
			var gesture = new TapGestureRecognizer();
			gesture.Tapped += Trophy_Tapped;

			wrapper.Children.Add(BuildImage(t1, gesture));
			wrapper.Children.Add(BuildImage(t2, gesture));
			wrapper.Children.Add(BuildImage(t3, gesture));
			TrophiesWrapper.Children.Add(wrapper);
		}

		private CustomImage BuildImage(TropyBindingModel trophy, TapGestureRecognizer gesture)
		{
			// Only filled images get the tap recognizer. The placeholder gets none, and its Empty
			// type is checked again in Trophy_Tapped.
			if (trophy != null)
			{
				var image = new CustomImage
				{
					Source = trophy.Filename,
					TrophyType = trophy.TrophyType,
					Margin = new Thickness(0, 0, 10, 0),
					HorizontalOptions = LayoutOptions.End,
					WidthRequest = 100
				};
				image.GestureRecognizers.Add(gesture);
				return image;
			}
			else
			{
				return new CustomImage
				{
					Source = "trophie_empty",
					TrophyType = TrophyType.Empty,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					WidthRequest = 100
				};
			}
		}

		private void Trophy_Tapped(object sender, EventArgs e)
		{
			var image = sender as CustomImage;
			// Placeholders carry TrophyType.Empty and have no detail view to open.
			if (image.TrophyType != TrophyType.Empty)
			{
				_parent.OpenView(new TrophyView(image.TrophyType, this));
			}


		}

		private void ButtonEdit_Clicked(object sender, EventArgs e)
		{
			_parent.OpenView(new ProfileEditView{VerticalOptions = LayoutOptions.FillAndExpand});
		}

		private void ButtonSignOut_OnClicked(object sender, EventArgs e)
		{
			// Ends the session through the user service, then replaces the application's root page
			// rather than opening a view inside MainPage.
			_userService.Logout();
			Application.Current.MainPage = new LoginPage();
		}
	}
}
