/*
 * Shows the thanks page without a navigation bar; tapping the login button replaces the whole main
 * page, navigation stack included, with a bare LoginPage.
 */
using ElsaVel.Constants;
using Xamarin.Forms;

namespace ElsaVel
{
	public partial class ThanksPage : ContentPage
	{
		public ThanksPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			BindingContext = new BindableProperties();
			ButtonLogin.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() => Application.Current.MainPage = new LoginPage())
			});
		}
	}
}
