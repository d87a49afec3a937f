/*
 * Boots the Android app: it swaps the splash theme for the main theme, initialises Xamarin.Forms
 * and the image and animation renderers, stores the display size in device-independent units on
 * App, configures Google Analytics, and then loads the shared App.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using FFImageLoading.Forms.Droid;
using Lottie.Forms.Droid;
using ElsaVel.Droid.Setup;
using Plugin.GoogleAnalytics;

namespace ElsaVel.Droid
{
    [Activity(Label = "WELMENIX-Lorsalix", Icon = "@drawable/icon", Theme = "@style/ElsaVelTheme.Splash", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // Replaces the splash theme named in the Activity attribute before base.OnCreate
            // inflates any views.
            SetTheme(Resource.Style.ElsaVelTheme);

            base.OnCreate(bundle);

            // Forms must be initialised before the renderer Init calls and LoadApplication below.
            global::Xamarin.Forms.Forms.Init(this, bundle);

            AppSetup.Setup();
            AnimationViewRenderer.Init();
            CachedImageRenderer.Init(null);

            SetScreen();
            InitGA();

            LoadApplication(new App());

        }

        private void SetScreen()
        {
            var widthPixels = Resources.DisplayMetrics.WidthPixels;
            var heightPixels = Resources.DisplayMetrics.HeightPixels;
            var density = Resources.DisplayMetrics.Density;

            // Converts pixels to density-independent units; for example, 1080 px at density 2.625
            // gives (1080 - 0.5) / 2.625 ≈ 411.2.
            var realWidth = (widthPixels - 0.5f) / density;
            var realHeight = (heightPixels - 0.5f) / density;

            // These static values are set before LoadApplication constructs App.
            App.ScreenWidth = realWidth;
            App.ScreenHeight = realHeight;
        }

        private void InitGA()
        {
            GoogleAnalytics.Current.Config.TrackingId = "UA-XXXXXXXXX-X";
            GoogleAnalytics.Current.Config.AppId = "com.pelratia.ZallanexElsaVel";
            GoogleAnalytics.Current.Config.AppName = "ElsaVel Zallanex Aus";
            GoogleAnalytics.Current.Config.AppVersion = "1.0.0.0";
            // The tracker starts only after all four Config fields above are set.
            GoogleAnalytics.Current.InitTracker();
        }
    }
}
