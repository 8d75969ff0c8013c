using System.Linq;
using Analytics;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class AnalyticsTests : GameTest
{
    [Fact]
    public void BannerEventsNameTheOpenWindowAndMaxWaveOnlyRises()
    {
        BannerView.TestLast.TestRaiseLoaded();
        Assert.StartsWith("MMENU_BANNER_SHOWN ", Flurry.Log.Last());
        // Banner events take the prefix of the window that is open.
        StartStoryGame();
        BannerView.TestLast.TestRaiseLeavingApplication();
        Assert.StartsWith("GAMESCR_BANNER_PRESSED ", Flurry.Log.Last());
        // A lower wave never lowers the stored maximum.
        AnalyticsManager.UpdateMaxWaveCount(5);
        AnalyticsManager.UpdateMaxWaveCount(3);
        Assert.Equal(5, PlayerPrefs.GetInt("MAXWAVE"));
        BannerView.TestLast.TestRaiseLoaded();
        Assert.Matches("^GAMESCR_BANNER_SHOWN .*max_wave_number=5$", Flurry.Log.Last());
    }
}
