/*
 * Starts the app inside a navigation page, on MainPage when a successful login with a token is
 * stored and on LoginPage otherwise; the user service comes from a short-lived container scope.
 */
using Autofac;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using Xamarin.Forms;

namespace ElsaVel
{
    public class App : Application
    {
        public static double ScreenWidth { get; set; }
        public static double ScreenHeight { get; set; }

        public App()
        {
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                MainPage = new NavigationPage(scope.Resolve<IUserService>().IsLogin() ? new MainPage() : new LoginPage());
            }
        }
    }
}
