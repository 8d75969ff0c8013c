// Stand-in for Unity Ads' legacy Advertisement API (no ad exists here: never ready, Show answers Failed; not Unity's code).
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>
        /// Test only: makes IsReady answer true and lets Show answer TestResult. Back to false on Host.Reset.
        /// </summary>
        public static bool TestReady;

        /// <summary>
        /// Test only: what Show answers while TestReady (Failed by default). Back to Failed on Host.Reset.
        /// </summary>
        public static ShowResult TestResult = ShowResult.Failed;

        static Advertisement()
        {
            Host.Resetting += () =>
            {
                TestReady = false;
                TestResult = ShowResult.Failed;
            };
        }

        public static bool IsReady()
        {
            Console.WriteLine("[UnityAds] IsReady " + TestReady);
            return TestReady;
        }

        public static void Show(ShowOptions showOptions)
        {
            Show(null, showOptions);
        }

        /// <summary>
        /// Answers at once through showOptions.resultCallback: Failed unless a test made an ad ready.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = TestReady ? TestResult : ShowResult.Failed;
            Console.WriteLine("[UnityAds] Show " + (placementId ?? "(default)") + " -> " + result);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }
    }
}
