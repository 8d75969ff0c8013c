// Stand-in for Fabric's Crashlytics Unity API (prints and keeps each log line; not Fabric's code).
using System;
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public class Crashlytics
    {
        /// <summary>
        /// Every message logged since the last Host.Reset, for tests.
        /// </summary>
        public static readonly List<string> Logged = new List<string>();

        static Crashlytics()
        {
            UnityEngine.Host.Resetting += () => Logged.Clear();
        }

        public static void Log(string message)
        {
            Logged.Add(message);
            Console.WriteLine("[Crashlytics] " + message);
        }
    }
}
