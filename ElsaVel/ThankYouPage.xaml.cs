/*
 * Shows a thank-you screen with no navigation bar, where tapping the begin button replaces the
 * app's root page with a new MainPage.
 */
using ElsaVel.Constants;
using Xamarin.Forms;

namespace ElsaVel
{
	public partial class ThankYouPage : ContentPage
	{
		public ThankYouPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			BindingContext = new BindableProperties();
			SetupEvents();
		}

		private void SetupEvents()
		{
			ButtonBegin.GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(() =>
				{
					// Replacing the root page instead of pushing leaves no way to navigate back to
					// this page.
					Application.Current.MainPage = new MainPage();
				})
			});
		}
	}
}
