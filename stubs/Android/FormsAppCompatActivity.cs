// Stand-in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity and Forms.Init, which start the shared app on the device.
using Android.App;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Here LoadApplication only sets Current and starts the app, unlike Xamarin.Forms, which
        /// also builds the native views for MainPage.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            application.SendStart();
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            var metrics = activity.Resources.DisplayMetrics;
            Device.RuntimePlatform = Device.Android;
            Device.Info.ScaledScreenSize = new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);
            IsInitialized = true;
        }
    }
}
