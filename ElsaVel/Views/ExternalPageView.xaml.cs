/*
 * Displays a web address or an HTML fragment in a web view and, once attached to a parent, sets
 * the enclosing main page's navigation so back returns to the view given at construction.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ElsaVel.BusinessLogic.Setup;
using Autofac;
using ElsaVel.BusinessLogic.Storage.Interfaces;
using ElsaVel.Interfaces;
using System.Xml.Serialization;
using ElsaVel.BusinessLogic.Enums;
using ElsaVel.Utils;
using ElsaVel.Constants;

namespace ElsaVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalPageView : ContentView
    {
        private string _url = string.Empty;
        private View _returnView;

        private readonly IStorageProvider _storageProvider;

        public ExternalPageView(string url, View returnView)
        {
            InitializeComponent();

            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _storageProvider = scope.Resolve<IStorageProvider>();
            }

            _returnView = returnView;

            if (!string.IsNullOrEmpty(url))
            {
                _url = url;

                // After trimming, a value not starting with "http", such as "<p>Terms</p>", is
                // treated as HTML and replaces {{body}} in the terms_condition.html template;
                // otherwise it is loaded as an address.
                if (!url.Trim().StartsWith("http"))
                {
                    string template = DependencyService.Get<IBaseUrl>().GetTemplate("terms_condition.html");
                    WebWrapper.Source = new HtmlWebViewSource { Html = template.Replace("{{body}}", _url) };
                }
                else
                {
                    WebWrapper.Source = _url;
                }
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Parent is null when the view is detached, so navigation is set only on attach.
            if (Parent == null)
            {
                return;
            }

            try
            {
                // Any exception from the parent lookup or SetNavigation is discarded.
                this.FindParentElement<MainPage>().SetNavigation(true, Color.White, Color.FromHex(Colors.MAINGREEN), Color.White, MainPageFooter.SideMenu, _returnView, BackButtonType.DirectVisibility, false);
            }
            catch
            {
            }
        }
    }
}
