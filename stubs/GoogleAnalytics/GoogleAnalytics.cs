// Stand-in for Plugin.GoogleAnalytics (not served here): keeps the tracker's config, records each view sent and prints one line each.
using System;
using System.Collections.Generic;
using Plugin.GoogleAnalytics.Abstractions;

namespace Plugin.GoogleAnalytics
{
    public class GoogleAnalytics
    {
        public static GoogleAnalytics Current { get; } = new GoogleAnalytics();

        public static List<string> Views { get; } = new List<string>();

        public TrackerConfig Config { get; } = new TrackerConfig();

        public Tracker Tracker { get; } = new Tracker();

        public void InitTracker()
        {
            Console.WriteLine($"[GoogleAnalytics] tracker {Config.TrackingId} {Config.AppId} {Config.AppName} {Config.AppVersion}");
        }
    }
}

namespace Plugin.GoogleAnalytics.Abstractions
{
    public class TrackerConfig
    {
        public string TrackingId { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
    }

    public class Tracker
    {
        /// <summary>
        /// SendView sends nothing over the network here, unlike the plugin; it only adds the name
        /// to Views and logs it.
        /// </summary>
        public void SendView(string screenName)
        {
            lock (GoogleAnalytics.Views) GoogleAnalytics.Views.Add(screenName);
            Console.WriteLine("[GoogleAnalytics] view " + screenName);
        }
    }
}
