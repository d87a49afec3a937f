// The ids the Android build generates from Resources/ (Resource.designer.cs), written out for the resources MainActivity names.
namespace ElsaVel.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int icon = 0x7f020000;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }

        public partial class Style
        {
            public const int ElsaVelTheme = 0x7f040000;
            public const int ElsaVelTheme_Splash = 0x7f040001;
        }
    }
}
