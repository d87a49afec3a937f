// Stand-in for the OneSignal SDK (not served here): records the hashed emails and tags it is given and prints one line each.
using System;
using System.Collections.Generic;

namespace Com.OneSignal
{
    public class OneSignal
    {
        public static OneSignal Current { get; } = new OneSignal();

        public static List<string> HashedEmails { get; } = new List<string>();

        public static List<KeyValuePair<string, string>> Tags { get; } = new List<KeyValuePair<string, string>>();

        public void SyncHashedEmail(string email)
        {
            lock (HashedEmails) HashedEmails.Add(email);
            Console.WriteLine("[OneSignal] email " + email);
        }

        public void SendTag(string key, string value)
        {
            lock (Tags) Tags.Add(new KeyValuePair<string, string>(key, value));
            Console.WriteLine("[OneSignal] tag " + key + "=" + value);
        }
    }
}
