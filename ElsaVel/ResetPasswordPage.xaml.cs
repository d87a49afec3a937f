/*
 * Builds a Xamarin.Forms page that shows no navigation bar and resolves its reachability, sync and
 * user services from the Autofac container while it is being built. The services are kept in
 * readonly fields, and bindings resolve against a new BindableProperties instance.
 */
using Autofac;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.Constants;

namespace ElsaVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : ContentPage
    {
        private readonly IReachability _reachability;
        private readonly ISyncService _syncService;
        private readonly IUserService _userService;

        public ResetPasswordPage()
        {
            InitializeComponent();

            // The lifetime scope ends at the closing brace, but the fields still hold the
            // instances it resolved.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _reachability = scope.Resolve<IReachability>();

                _syncService = scope.Resolve<ISyncService>();
                _userService = scope.Resolve<IUserService>();
            }

            // This takes effect only when the page is pushed onto a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);

            BindingContext = new BindableProperties();
        }
    }
}
