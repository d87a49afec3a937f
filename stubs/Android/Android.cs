// Stand-in for the Android device (Mono.Android): the activity, its attribute, bundle and display metrics MainActivity uses, and the app's assets.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity
    {
        public int ThemeResId { get; private set; }

        public Resources Resources { get; } = new Resources();

        public void SetTheme(int resId)
        {
            ThemeResId = resId;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // What Android's ActivityThread does when it starts the activity.
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }

    public class Application
    {
        public static Content.Context Context { get; } = new Content.Context();
    }
}

namespace Android.Content
{
    public class Context
    {
        public AssetManager Assets { get; } = new AssetManager();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}

namespace Android.Content.Res
{
    // The files the app ships under Assets/: this device's package is the app's build output.
    public class AssetManager
    {
        public Stream Open(string fileName)
        {
            // Reads the build output's Assets folder, not the APK's assets as Android does.
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
        }
    }

    public class Resources
    {
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    // A phone's screen: 1080x1920 px at density 3 (xxhdpi), i.e. 360x640 dp.
    public class DisplayMetrics
    {
        /// <summary>
        /// Fixed values here. Android reports the device's real display.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
    }
}

namespace Android.OS
{
    public class Bundle : Dictionary<string, object>
    {
    }
}

namespace Android.Runtime
{
    // The namespace MainActivity imports; the linker's keep-this marker is its one member here.
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }
}
