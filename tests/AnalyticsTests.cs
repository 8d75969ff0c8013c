using System.Linq;
using Analytics;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class AnalyticsTests : GameTest
{
    [Fact]
    public void CountersSurviveANewStartAndRideOnEveryEvent()
    {
        StartStoryGame();
        GameScene.PlayerHead.GetAHit(1000, false);
        Run("wait 1");
        int session = PlayerPrefs.GetInt("SESSION_NUMBER");
        int deaths = PlayerPrefs.GetInt("TOTAL_DEATHS");
        float total = PlayerPrefs.GetFloat("TOTAL_SECONDS");
        Assert.True(deaths > 0 && total > 0);
        GameScene.Start();
        Assert.Equal(session + 1, PlayerPrefs.GetInt("SESSION_NUMBER"));
        var shown = Flurry.Log.First(l => l.StartsWith("MMENU_SCREEN_SHOWN "));
        Assert.Contains("total_gametime=" + total.ToString("F") + ", current_session_gametime=0.00, session=" + (session + 1)
            + ", total_deaths=" + deaths + ", total_revives=0, total_videoads_watched=0, max_wave_number=1", shown);
        Assert.Contains("first_time=false", shown);
    }

    [Fact]
    public void BannerEventsNameTheOpenWindowAndMaxWaveOnlyRises()
    {
        BannerView.TestLast.TestRaiseLoaded();
        Assert.StartsWith("MMENU_BANNER_SHOWN ", Flurry.Log.Last());
        StartStoryGame();
        BannerView.TestLast.TestRaiseLeavingApplication();
        Assert.StartsWith("GAMESCR_BANNER_PRESSED ", Flurry.Log.Last());
        AnalyticsManager.UpdateMaxWaveCount(5);
        AnalyticsManager.UpdateMaxWaveCount(3);
        Assert.Equal(5, PlayerPrefs.GetInt("MAXWAVE"));
        BannerView.TestLast.TestRaiseLoaded();
        Assert.Matches("^GAMESCR_BANNER_SHOWN .*max_wave_number=5$", Flurry.Log.Last());
    }
}
