// Stand-in for the Flurry analytics Unity plugin (Flurry and FlurryAndroid; prints each call and keeps the events; not Flurry's code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Analytics
{
    public class Flurry
    {
        /// <summary>
        /// Every event sent since the last Host.Reset, as printed without the prefix: "NAME k=v, k=v", for tests.
        /// </summary>
        public static readonly List<string> Log = new List<string>();

        private static readonly Flurry instance = new Flurry();

        static Flurry()
        {
            UnityEngine.Host.Resetting += () => Log.Clear();
        }

        private Flurry()
        {
        }

        public static Flurry Instance
        {
            get
            {
                return instance;
            }
        }

        public void StartSession(string apiKeyIOS, string apiKeyAndroid)
        {
            Console.WriteLine("[Flurry] StartSession " + apiKeyAndroid);
        }

        public void LogUserID(string userId)
        {
            Console.WriteLine("[Flurry] LogUserID " + userId);
        }

        public void LogAppVersion(string appVersion)
        {
            Console.WriteLine("[Flurry] LogAppVersion " + appVersion);
        }

        internal static void Event(string eventId, Dictionary<string, string> parameters)
        {
            string line = eventId;
            if (parameters != null && parameters.Count > 0)
            {
                line += " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            }
            Log.Add(line);
            Console.WriteLine("[Flurry] " + line);
        }
    }

    public static class FlurryAndroid
    {
        public static void SetLogEnabled(bool isEnabled)
        {
            Console.WriteLine("[Flurry] SetLogEnabled " + isEnabled);
        }

        public static void LogEvent(string eventId, Dictionary<string, string> parameters)
        {
            Flurry.Event(eventId, parameters);
        }
    }
}
