/*
 * Drives the main menu, tutorial and pause flows through the command runner. It checks window
 * names from GameScene.Manager, Time.timeScale, MainGameManager.State and the analytics lines kept
 * in Flurry.Log. Last reads the newest entry for an event, so each assertion sees what the latest
 * screen change logged. The first test starts the game a second time after a death without
 * clearing PlayerPrefs, so the counters stored in session 1 show up in the session-2 event. The
 * last two tests cover the back key on the menu and how RandomSoundPlayer picks its clips.
 */
using System;
using System.Linq;
using Analytics;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    private static string Last(string name)
    {
        // Matching the name plus a space keeps MMENU_SCREEN_SHOWN from also picking
        // MMENU_SCREEN_SHOWN_DATA; Last throws when nothing matches, so an event that was never
        // logged fails the test.
        return Flurry.Log.Last(e => e.StartsWith(name + " "));
    }

    [Fact]
    public void LaunchOpensTheMenuAndASecondStartReadsTheStoredCounters()
    {
        // The loading scene's controller is gone once the constructor's start has reached the
        // menu.
        Assert.Null(Commands.Find("LoadingController"));
        Assert.Equal("MMENU", GameScene.Manager.GetCurrentWindow());
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Contains("session=1,", Last("MMENU_SCREEN_SHOWN"));
        Assert.Contains("first_time=true, push_notification_icon=false, from=launch", Last("MMENU_SCREEN_SHOWN"));
        Assert.Contains("cohort_day=" + DateTime.Now.DayOfYear + ", cohort_year=" + DateTime.Now.Year, Last("MMENU_SCREEN_SHOWN_DATA"));
        Assert.Contains("screen_resolution=1920 x 1080", Last("MMENU_SCREEN_SHOWN_DATA"));
        Assert.NotNull(GoogleMobileAds.Api.BannerView.TestLast);
        Assert.Contains("Unity Ad failed to be shown", Fabric.Crashlytics.Crashlytics.Logged);

        StartStoryGame();
        // A hit of 1000 is the single death that later appears as total_deaths=1.
        GameScene.PlayerHead.GetAHit(1000, false);
        Run("wait 1");
        float total = PlayerPrefs.GetFloat("TOTAL_SECONDS");
        Assert.True(total > 0);
        // Only the constructor clears PlayerPrefs, so this second start reads the stored totals;
        // the total is formatted with "F" to match the two-decimal text of the event.
        GameScene.Start();
        Assert.Contains("total_gametime=" + total.ToString("F") + ", current_session_gametime=0.00, session=2, total_deaths=1, total_revives=0, "
            + "total_videoads_watched=0, max_wave_number=1", Last("MMENU_SCREEN_SHOWN"));
        Assert.Contains("first_time=false", Last("MMENU_SCREEN_SHOWN"));
    }

    [Fact]
    public void TutorialStopsTimeUntilBegin()
    {
        Run("click StartButton", "wait 0.5");
        // Read after the first half second, when the tutorial has already stopped time, so the
        // next wait must leave the position unchanged.
        var enemyHandle = GameScene.Waves.Enemies[0].Handle.transform;
        var place = enemyHandle.position;
        Run("wait 0.5");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(place, enemyHandle.position);
        Assert.Equal("TUTORIAL", GameScene.Manager.GetCurrentWindow());
        Run("click TutorialNextButton");
        Assert.False(Commands.Find("TutorialPage1").activeSelf);
        Assert.True(Commands.Find("TutorialPage2").activeSelf);
        Assert.NotNull(Last("TUTORIAL_SCREEN_SHOWN"));
        Run("click TutorialBeginButton", "wait 0.5");
        Assert.Equal(1, Time.timeScale);
        Assert.NotEqual(place, enemyHandle.position);
        Assert.Equal("GAMESCR", GameScene.Manager.GetCurrentWindow());
        Assert.NotNull(Last("TUTORIAL_SCREEN_PRESSED"));
    }

    [Fact]
    public void PauseHoldsSlowMotionAndItsMenuButtonEndsTheGame()
    {
        StartStoryGame();
        SlowMoManager.StartSlowMotion();
        Run("wait 0.1", "key Escape", "wait 0.5");
        Assert.Equal("PAUSESCR", GameScene.Manager.GetCurrentWindow());
        Assert.Equal(MainGameManager.GameState.Pause, MainGameManager.State);
        Assert.Equal(0, Time.timeScale);
        Run("key Escape");
        Assert.Equal(MainGameManager.GameState.Playing, MainGameManager.State);
        // Leaving pause brings back the slow-motion scale rather than 1, so the slow motion
        // started before pausing is still running.
        Assert.InRange(Time.timeScale, 0.2f, 0.99f);
        Run("key Escape");
        Assert.Equal("PAUSESCR", GameScene.Manager.GetCurrentWindow());
        Run("key Escape");
        Assert.Equal(MainGameManager.GameState.Playing, MainGameManager.State);

        SlowMoManager.StopSlowMotion(false);
        Run("click PauseButton", "click PauseCloseButton");
        Assert.Equal("GAMESCR", GameScene.Manager.GetCurrentWindow());
        Assert.Equal(1, Time.timeScale);

        Run("click PauseButton", "click PauseMenuButton");
        Assert.Equal("MMENU", GameScene.Manager.GetCurrentWindow());
        Assert.EndsWith("from=PAUSESCR", Last("MMENU_SCREEN_SHOWN"));
        // Returning to the menu resets the wave counter and shows the tutorial's first page again
        // for the next start.
        Assert.Equal(0, GameScene.Waves.CurrentWave);
        Assert.True(Commands.Find("TutorialPage1").activeInHierarchy);
        Assert.False(Commands.Find("TutorialPage2").activeSelf);
    }

    [Fact]
    public void BackKeyOnTheMenuSendsTheAppBackUnlessSettingsAreOpen()
    {
        Assert.Contains("[Android] moveTaskToBack(True)", Output("key Escape"));
        Assert.Equal("MMENU", GameScene.Manager.GetCurrentWindow());
        Run("click SettingsButton");
        Assert.DoesNotContain("moveTaskToBack", Output("key Escape"));
    }

    [Fact]
    public void ButtonsClickAndBladeHitsPlayARandomSound()
    {
        Assert.Contains("[Audio] Play ButtonClick", Output("click SettingsButton"));

        StartStoryGame();
        // A fixed seed makes the clip choices the same on every run.
        UnityEngine.Random.InitState(3);
        var blade = GameScene.Player.Blade;
        var sound = blade.GetComponent<RandomSoundPlayer>();
        blade.angularVelocity = 1000;
        var enemy = GameScene.Waves.Enemies[0];
        // Moves the enemy so its blade sits 0.3 units right of the player's spinning blade, so the
        // next frame gives a hit.
        enemy.transform.position += blade.transform.position + Vector3.right * 0.3f - enemy.Blade.transform.position;
        Host.Frame();
        Assert.Contains(sound.Source.clip, sound.Sounds);
        var drawn = Enumerable.Range(0, 30).Select(i => { sound.PlayRandomSound(); return sound.Source.clip; });
        // The Select is lazy, so the thirty plays happen only when Distinct enumerates it;
        // together they must use exactly three clips.
        Assert.Equal(3, drawn.Distinct().Count());
    }
}
