using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Analytics;
using Fabric.Crashlytics;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdsTests : GameTest
{
    AdsManager ads => GameScene.Manager.AdsManager;
    int runs;

    /// <summary>
    /// Writes SettingsManager's private static values table by reflection. The change outlives the
    /// test, so callers restore it in a finally block.
    /// </summary>
    internal static void Set(SettingType type, float value)
    {
        var valuesField = typeof(SettingsManager).GetField("values", BindingFlags.NonPublic | BindingFlags.Static);
        ((Dictionary<SettingType, float>)valuesField.GetValue(null))[type] = value;
    }

    /// <summary>
    /// Counts only the Crashlytics lines equal to the whole message.
    /// </summary>
    static int Logged(string message) => Crashlytics.Logged.Count(m => m == message);

    [Fact]
    public void LaunchSetsUpTheNetworksAndTriesTheMenuAd()
    {
        // Launch has already requested an AdMob interstitial and shown the menu ad.
        Assert.NotNull(InterstitialAd.TestLast);
        Assert.StartsWith("MMENU_INTERSTITIAL_SHOWN ", Flurry.Log.Last());
        AppLovin.TestSendEvent("CLICKED");
        Assert.StartsWith("MMENU_INTERSTITIAL_PRESSED ", Flurry.Log.Last());
    }

    [Fact]
    public void InterstitialsGoToAdMobElseUnityAdsAndEveryFourthThroughTheChain()
    {
        int videos = PlayerPrefs.GetInt("TOTAL_VIDEOADS");
        AppLovin.TestInterstitialReady = true;
        InterstitialAd.TestLoaded = true;
        var first = InterstitialAd.TestLast;
        ads.ShowInterstitialAd(() => runs++);
        Assert.Equal(1, runs);
        // Showing an AdMob ad makes it request a new one.
        Assert.NotSame(first, InterstitialAd.TestLast);
        InterstitialAd.TestLoaded = false;
        // With AdMob not loaded, Unity Ads is tried. It is not ready, so each try logs a failure,
        // yet the callback still runs.
        ads.ShowInterstitialAd(() => runs++);
        ads.ShowInterstitialAd(() => runs++);
        Assert.Equal(3, runs);
        Assert.Equal(3, Logged("Unity Ad failed to be shown"));
        // The fourth call goes through the chain to the ready AppLovin ad, so no new Unity Ads
        // failure is logged.
        ads.ShowInterstitialAd(() => runs++);
        Assert.Equal(4, runs);
        Assert.Equal(3, Logged("Unity Ad failed to be shown"));
        // Hiding that ad must not run the callback a second time.
        AppLovin.TestSendEvent("HIDDENINTER");
        Assert.Equal(4, runs);
        Assert.Equal(videos + 4, PlayerPrefs.GetInt("TOTAL_VIDEOADS"));
    }

    [Fact]
    public void RewardedRunsOnlyWhenFinishedAppLovinFirst()
    {
        // Nothing is ready, so the callback is neither run nor lost.
        ads.ShowRewardedAd(() => runs++);
        Advertisement.TestReady = true;
        Advertisement.TestResult = ShowResult.Skipped;
        ads.ShowRewardedAd(() => runs++);
        Assert.Equal(0, runs);
        Advertisement.TestResult = ShowResult.Finished;
        ads.ShowRewardedAd(() => runs++);
        Assert.Equal(1, runs);
        Advertisement.TestResult = ShowResult.Failed;
        AppLovin.TestRewardedReady = true;
        ads.ShowRewardedAd(() => runs++);
        Assert.Equal(2, runs);
    }

    [Fact]
    public void NetworkEventsRunThePendingCallbackOnce()
    {
        ads.ShowRewardedAd(() => runs++);
        AppLovin.TestSendEvent("LOADREWARDEDFAILED");
        Assert.Equal(0, runs);
        // Only the interstitial failure releases the pending callback, and a repeated event does
        // not run it again.
        AppLovin.TestSendEvent("LOADINTERFAILED");
        AppLovin.TestSendEvent("LOADINTERFAILED");
        Assert.Equal(1, runs);
        ads.ShowRewardedAd(() => runs++);
        InterstitialAd.TestLast.TestRaiseFailedToLoad();
        InterstitialAd.TestLast.TestRaiseFailedToLoad();
        Assert.Equal(2, runs);
        Assert.Equal(1, Logged("AppLovin rewarded failed"));
        Assert.Equal(2, Logged("AdMob interstitial failed"));
        InterstitialAd.TestLast.TestRaiseLeavingApplication();
        Assert.StartsWith("RESULTSCR_INTERSTITIAL_PRESSED ", Flurry.Log.Last());
    }

    [Fact]
    public void WithAdsOffEveryCallbackRunsAtOnce()
    {
        var banner = BannerView.TestLast;
        int events = Flurry.Log.Count;
        try
        {
            // With ads off, every callback runs at once and no event or new banner follows.
            Set(SettingType.TurnOnAds, 0);
            ads.ShowInterstitialAd(() => runs++);
            ads.ShowRewardedAd(() => runs++);
            ads.ShowMainMenuAd();
            ads.ShowNewBanner();
        }
        finally
        {
            Set(SettingType.TurnOnAds, 1);
        }
        Assert.Equal(2, runs);
        Assert.Equal(1, Logged("Unity Ad failed to be shown"));
        Assert.Equal(events, Flurry.Log.Count);
        Assert.Same(banner, BannerView.TestLast);
    }
}
