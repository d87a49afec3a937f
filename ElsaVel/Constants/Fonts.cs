/*
 * Picks a font name per platform for each typeface. The Android strings name a bundled font file
 * and the family inside it, while the iOS strings name only the family. Each instance property is
 * set once, when a Fonts object is built, by comparing Device.RuntimePlatform with Device.Android,
 * so any platform other than Android gets the iOS name. The setters let a caller override a single
 * font afterwards.
 */
using Xamarin.Forms;


namespace ElsaVel.Constants
{
    public class Fonts
    {
        /// <summary>
        /// Android values have the form file name, '#', family name, which Xamarin.Forms uses to
        /// load a font from a file shipped with the app.
        /// </summary>
        public const string AndroidFly = "15005_FLYER_BL.ttf#Flyer-BlackCondensed";
        public const string AndroidBrandonGrotesqueBlack = "BrandonGrotesque-Black.otf#BrandonGrotesque-Black";
        public const string AndroidBrandonGrotesqueBold = "BrandonGrotesque-Bold.otf#BrandonGrotesque-Bold";
        public const string AndroidBrandonGrotesqueMedium = "BrandonGrotesque-Medium.otf#BrandonGrotesque-Medium";
        public const string AndroidBrandonGrotesqueRegular = "BrandonGrotesque-Regular.otf#BrandonGrotesque-Regular";
        public const string AndroidOpenSans = "OpenSans-Bold.ttf#Open Sans Bold";

        /// <summary>
        /// iOS values carry only the family name, which the platform looks up by name.
        /// </summary>
        public const string IosFly = "Flyer-BlackCondensed";
        public const string IosBrandonGrotesqueBlack = "BrandonGrotesque-Black";
        public const string IosBrandonGrotesqueBold = "BrandonGrotesque-Bold";
        public const string IosBrandonGrotesqueMedium = "BrandonGrotesque-Medium";
        public const string IosBrandonGrotesqueRegular = "BrandonGrotesque-Regular";
        public const string IosOpenSans = "Open Sans Bold";

        /// <summary>
        /// Checks only for Android, so UWP or any other platform falls through to the iOS value.
        /// </summary>
        public string Fly { get; set; } = Device.RuntimePlatform == Device.Android ? AndroidFly : IosFly;
        public string BrandonGrotesqueBlack { get; set; } = Device.RuntimePlatform == Device.Android ? AndroidBrandonGrotesqueBlack : IosBrandonGrotesqueBlack;
        public string BrandonGrotesqueBold { get; set; } = Device.RuntimePlatform == Device.Android ? AndroidBrandonGrotesqueBold : IosBrandonGrotesqueBold;
        public string BrandonGrotesqueMedium { get; set; } = Device.RuntimePlatform == Device.Android ? AndroidBrandonGrotesqueMedium : IosBrandonGrotesqueMedium;
        public string BrandonGrotesqueRegular { get; set; } = Device.RuntimePlatform == Device.Android ? AndroidBrandonGrotesqueRegular : IosBrandonGrotesqueRegular;
        public string OpenSans { get; set; } = Device.RuntimePlatform == Device.Android ? AndroidOpenSans : IosOpenSans;
    }
}
