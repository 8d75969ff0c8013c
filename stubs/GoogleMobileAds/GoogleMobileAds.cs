// Stand-in for the Google Mobile Ads (AdMob) Unity plugin API (nothing ever loads here; not Google's code).
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Console.WriteLine("[AdMob] Initialize " + appId);
        }
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public Builder AddExtra(string key, string value)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A banner that never loads. Tests may raise its events through TestLast.
    /// </summary>
    public class BannerView
    {
        /// <summary>
        /// Test only: the last banner made, so a test can raise its events.
        /// </summary>
        public static BannerView TestLast;

        private readonly string adUnitId;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            TestLast = this;
            Console.WriteLine("[AdMob] BannerView " + adUnitId + " " + position);
        }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("[AdMob] BannerView.LoadAd " + adUnitId + " (no ad here)");
        }

        /// <summary>
        /// Test only: as if the banner had loaded.
        /// </summary>
        public void TestRaiseLoaded()
        {
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Test only: as if the banner were clicked.
        /// </summary>
        public void TestRaiseLeavingApplication()
        {
            OnAdLeavingApplication?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// An interstitial that never loads unless a test says so (TestLoaded).
    /// </summary>
    public class InterstitialAd
    {
        /// <summary>
        /// Test only: makes IsLoaded answer true; Show then opens and closes the ad. Back to false on Host.Reset.
        /// </summary>
        public static bool TestLoaded;

        /// <summary>
        /// Test only: the last interstitial made, so a test can raise its events.
        /// </summary>
        public static InterstitialAd TestLast;

        private readonly string adUnitId;

        static InterstitialAd()
        {
            UnityEngine.Host.Resetting += () =>
            {
                TestLoaded = false;
                TestLast = null;
                BannerView.TestLast = null;
            };
        }

        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
            TestLast = this;
            Console.WriteLine("[AdMob] InterstitialAd " + adUnitId);
        }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("[AdMob] InterstitialAd.LoadAd " + adUnitId + " (no ad here)");
        }

        public bool IsLoaded()
        {
            return TestLoaded;
        }

        public void Show()
        {
            Console.WriteLine("[AdMob] InterstitialAd.Show " + adUnitId + (TestLoaded ? "" : " (not loaded)"));
            if (!TestLoaded)
            {
                return;
            }
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            Console.WriteLine("[AdMob] InterstitialAd.Destroy " + adUnitId);
        }

        /// <summary>
        /// Test only: as if loading had failed.
        /// </summary>
        public void TestRaiseFailedToLoad()
        {
            OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
        }

        /// <summary>
        /// Test only: as if the shown ad were clicked.
        /// </summary>
        public void TestRaiseLeavingApplication()
        {
            OnAdLeavingApplication?.Invoke(this, EventArgs.Empty);
        }
    }
}
