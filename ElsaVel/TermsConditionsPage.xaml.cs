/*
 * Shows the terms and conditions in an embedded external-page view, taking the content from the
 * sync service's public app data. Tapping the back image pops this page off the modal stack.
 */
using Autofac;
using ElsaVel.Constants;
using ElsaVel.Interfaces;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElsaVel
{
	public partial class TermsConditionsPage : ContentPage
	{
        private readonly ISyncService _syncService;
        public TermsConditionsPage()
        {
            InitializeComponent();
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _syncService = scope.Resolve<ISyncService>();
            }

            var browserPage = new ExternalPageView(_syncService.GetPublicAppData().TermsAndConditions, null);
            browserPage.VerticalOptions = LayoutOptions.FillAndExpand;

            // Clearing first leaves the wrapper holding only the external view.
            ViewWrapper.Children.Clear();
            ViewWrapper.Children.Add(browserPage);
            BackButtonImage.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => Navigation.PopModalAsync()) });
            
        }
	}
}
