// Stand-in for Xamarin.Forms (no registry here serves it): Device (platform, idiom, screen, main-thread calls, timers).
using System;
using System.Linq;

namespace Xamarin.Forms
{
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }

    public enum NamedSize { Default, Micro, Small, Medium, Large }

    public class DeviceInfo
    {
        Size _scaledScreenSize = new Size(360, 640);

        /// <summary>The screen in device-independent units; the platform sets it. Pages take this size.</summary>
        public Size ScaledScreenSize
        {
            get => _scaledScreenSize;
            set
            {
                _scaledScreenSize = value;
                foreach (var page in Application.Current?.LogicalChildren.OfType<Page>().ToList() ?? Enumerable.Empty<Page>().ToList()) page.UpdateLayout();
            }
        }
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";

        /// <summary>Set by the platform's Forms.Init.</summary>
        public static string RuntimePlatform { get; set; }

        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        /// <summary>
        /// Here Info works before Forms.Init, with a 360 by 640 screen; in Xamarin.Forms,
        /// Device.Info throws until Forms.Init has run.
        /// </summary>
        public static DeviceInfo Info { get; set; } = new DeviceInfo();

        public static void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

        public static void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.StartTimer(interval, callback);

        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
    }
}
