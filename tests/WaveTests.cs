/*
 * Tests for the wave flow in story and arena games: spawning, win screens with ads, death and
 * results, revive, and the wave editor. They read the shared GameScene objects and end waves
 * through helpers that kill enemies or the player with a head hit far above any health. Timings
 * come from Host.Run, which advances the game clock by the given seconds. Analytics lines are
 * checked in Flurry.Log and counters in PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using Analytics;
using UnityEngine;
using Xunit;

public class WaveTests : GameTest
{
    static WavesManager W => GameScene.Waves;
    static GameObject Results => GameScene.Manager.ResultScreen.gameObject;

    static void Kill(BaseSwordManipulator sword)
    {
        // A head hit of 10000 always kills, whatever multiplier a cycle has applied to health.
        sword.GetComponent<SwordHealth>().HeadHit(null, 10000);
    }

    static void ClearWave()
    {
        // One frame first lets the wave's enemies finish spawning. The loop walks a copy, so
        // changes to W.Enemies during the kills cannot break the enumeration.
        Host.Frame();
        foreach (var enemy in W.Enemies.ToList())
        {
            Kill(enemy);
        }
    }

    static void Die()
    {
        Kill(GameScene.Player);
        // Eight seconds covers the delay before the results screen, which shows up between 4.5 and
        // 8 seconds after death.
        Host.Run(8);
    }

    static void WinAndContinue()
    {
        ClearWave();
        // The win screen is not shown after 0.9 seconds, and 1.1 seconds leaves time for it to
        // appear so the continue button can be clicked.
        Host.Run(1.1f);
        Run("click ContinueButton");
    }

    [Fact]
    public void StartButtonRunsWaveOneAwayFromThePlayer()
    {
        // Point 1 stands on the player: wave 1's two swordsmen go to the next free points.
        W.Positions[0].position = Vector3.zero;
        // The damage and the moved handle are undone by the start: health returns to 100 and the
        // handle to (0, -1, 0).
        GameScene.PlayerHealth.HeadHit(null, 30);
        GameScene.Player.Handle.transform.position = new Vector3(5, 5, 0);
        StartStoryGame();
        Assert.Equal(MainGameManager.GameState.Playing, MainGameManager.State);
        Assert.Equal(100, GameScene.PlayerHealth.CurrentHealth);
        Assert.Equal(new Vector3(0, -1, 0), GameScene.Player.Handle.transform.position);
        Assert.Equal(2, W.Enemies.Count);
        for (int i = 0; i < 2; i++)
        {
            // Enemy i stands on point i + 1 and fills target group entry i + 1. Each entry has
            // weight 0.5 and radius 1.5.
            Assert.Equal(W.Positions[i + 1].position, W.Enemies[i].transform.position);
            var target = W.TargetGroup.m_Targets[i + 1];
            Assert.Equal(W.Enemies[i].Handle.transform, target.target);
            Assert.Equal(0.5f, target.weight);
            Assert.Equal(1.5f, target.radius);
        }
        foreach (var enemy in W.Enemies)
        {
            // Each enemy's marker must point back at that enemy's handle.
            var marker = enemy.GetComponentInChildren<EnemyMarkerConnector>().Marker;
            Assert.Equal(enemy.Handle.transform, marker.GetComponent<EnemiesMarkers>().ConnectedEnemy);
        }
        Assert.False(GameScene.Manager.MainMenu.activeSelf);
        Assert.Contains(Flurry.Log, l => l.StartsWith("GAMESCR_SCREEN_SHOWN") && l.EndsWith("from=MMENU"));
    }

    [Fact]
    public void ArenaWavesComeAtOnceFromTheWholeListWithoutRevive()
    {
        // A fixed seed makes the random enemy draws repeatable, so the Mage check below holds on
        // every run.
        Random.InitState(3);
        Run("click ArenaButton", "wait 0.5", "click TutorialNextButton", "click TutorialBeginButton");
        for (int i = 0; i < 4; i++)
        {
            // The first four enemies take the first four points in order.
            Assert.Equal(W.Positions[i].position, W.Enemies[i].transform.position);
        }
        var drawn = new HashSet<string>();
        for (int wave = 1; wave <= 6; wave++)
        {
            Assert.Equal(wave, W.CurrentWave);
            // Each arena wave holds 4 to 7 enemies. The next wave starts as soon as one is
            // cleared, with no win screen in between.
            Assert.InRange(W.Enemies.Count, 4, 7);
            drawn.UnionWith(W.Enemies.Select(e => e.name));
            ClearWave();
        }
        // The last entry of InfiniteEnemiesPrefabs is drawn too.
        Assert.Contains("Mage(Clone)", drawn);
        Die();
        // Arena results offer no revive, and restart keeps infinite mode with the wave count back
        // at 1.
        Assert.True(Results.activeSelf);
        Assert.False(GameScene.Manager.ResultScreen.ReviveButton.activeSelf);
        Run("click RestartButton");
        Assert.True(W.InfiniteMode);
        Assert.Equal(1, W.CurrentWave);
    }

    [Fact]
    public void ClearedWavesOpenTheWinScreenWithAdsAndWrap()
    {
        StartStoryGame();
        var interstitials = new List<int>();
        for (int wave = 1; wave <= 6; wave++)
        {
            ClearWave();
            // The win screen is still hidden after 0.9 seconds and is clicked through after 0.2
            // more.
            Host.Run(0.9f);
            Assert.False(W.WinScreen.activeSelf);
            Host.Run(0.2f);
            Run("click ContinueButton");
            Assert.Equal(wave + 1, W.CurrentWave);
            Assert.False(W.WinScreen.activeSelf);
            // Records the running ad count after each continue.
            interstitials.Add(Flurry.Log.Count(l => l.StartsWith("GAMESCR_INTERSTITIAL_SHOWN")));
        }
        // Every second wave, but none on the two waves before the boss's end of cycle.
        Assert.Equal(new[] { 0, 1, 1, 1, 1, 2 }, interstitials);
        // Each logged ad carries the wave being entered, 3 and 7, and the two ads bring
        // TOTAL_VIDEOADS to 2.
        Assert.Equal(new[] { "max_wave=3", "max_wave=7" }, Flurry.Log.Where(l => l.StartsWith("GAMESCR_INTERSTITIAL_SHOWN")).Select(l => l.Split(' ').Last()));
        Assert.Equal(2, PlayerPrefs.GetInt("TOTAL_VIDEOADS"));
        // Wave 7 is wave 2 of cycle 1: health and damage grow by WaveMultiplier (0.5).
        Assert.Equal(1, SettingsManager.CurrentCycle);
        var swordsman = W.Enemies[0];
        // 60 health and 9 damage are 40 and 6 times 1 + 0.5.
        Assert.Equal(60, swordsman.GetComponent<SwordHealth>().MaxHealth);
        Assert.Equal(9, swordsman.Blade.GetComponent<BladeController>().Damage);
        Assert.Equal(7, PlayerPrefs.GetInt("MAXWAVE"));
        // Going back to the menu and starting again resets the cycle to 0 but keeps the best wave
        // of 7.
        Run("click PauseButton", "click PauseMenuButton", "click StartButton");
        Assert.Equal(0, SettingsManager.CurrentCycle);
        Assert.Equal(7, PlayerPrefs.GetInt("MAXWAVE"));
    }

    [Fact]
    public void PlayerDeathShowsResultsThenRestartOrBack()
    {
        StartStoryGame();
        WinAndContinue();
        Kill(GameScene.Player);
        // The game stops at once and counts the death, but results wait several seconds.
        Assert.Equal(MainGameManager.GameState.Stop, MainGameManager.State);
        Assert.Equal(1, PlayerPrefs.GetInt("TOTAL_DEATHS"));
        Host.Run(4.5f);
        Assert.False(Results.activeSelf);
        Host.Run(3.5f);
        Assert.True(Results.activeSelf);
        // The score shows the one cleared wave.
        Assert.Equal("1", GameScene.Manager.ResultScreen.PlayerScore.text);
        // The old wave's blades wait where the player comes back: gone before they can hit.
        foreach (var enemy in W.Enemies)
        {
            enemy.transform.position += GameScene.Player.Blade.transform.position - enemy.Blade.transform.position;
        }
        // A restart begins the story again at wave 1 with full health and no combo bonus.
        Run("click RestartButton", "wait 0.5");
        Assert.False(Results.activeSelf);
        Assert.Equal(MainGameManager.GameState.Playing, MainGameManager.State);
        Assert.False(W.InfiniteMode);
        Assert.Equal(1, W.CurrentWave);
        Assert.Equal(100, GameScene.PlayerHealth.CurrentHealth);
        Assert.Equal(0, GameScene.Combo.AdditionalBladeDamage());
        Die();
        // Escape from the results screen goes to the main menu with the first tutorial page open.
        // The analytics line records that it came from the results screen.
        Run("key Escape", "wait 0.5");
        Assert.False(Results.activeSelf);
        Assert.Equal("MMENU", GameScene.Manager.GetCurrentWindow());
        Assert.True(Commands.Find("TutorialPage1").activeInHierarchy);
        Assert.Contains(Flurry.Log, l => l.StartsWith("GAMESCR_SCREEN_SHOWN") && l.EndsWith("from=RESULTSCR"));
        Run("click StartButton", "wait 0.5");
        // Starting again opens the tutorial with time frozen.
        Assert.True(Time.timeScale == 0 && GameScene.Manager.GetCurrentWindow() == "TUTORIAL");
    }

    [Fact]
    public void ReviveNeedsAFinishedAdAndComesOnce()
    {
        // One wave a cycle: wave 2 is the first of cycle 1, and its restart counts no new cycle.
        W.Waves = new[] { W.Waves[1] };
        StartStoryGame();
        WinAndContinue();
        Die();
        // Without a rewarded ad ready, the click does nothing: results stay and no revive is
        // counted.
        Run("click ReviveButton", "wait 0.5");
        Assert.True(Results.activeSelf);
        Assert.False(W.Revived);
        AppLovin.TestRewardedReady = true;
        Run("click ReviveButton", "wait 0.5");
        Assert.False(Results.activeSelf);
        Assert.Equal(MainGameManager.GameState.Playing, MainGameManager.State);
        // Revive replays the same wave with its 3 enemies and full health. It does not advance the
        // cycle, and it counts one revive.
        Assert.Equal(2, W.CurrentWave);
        Assert.Equal(3, W.Enemies.Count);
        Assert.Equal(100, GameScene.PlayerHealth.CurrentHealth);
        Assert.True(W.Revived);
        Assert.Equal(1, SettingsManager.CurrentCycle);
        Assert.Equal(1, PlayerPrefs.GetInt("TOTAL_REVIVES"));
        Die();
        // The second death offers no revive button.
        Assert.False(GameScene.Manager.ResultScreen.ReviveButton.activeSelf);
    }

    [Fact]
    public void WaveEditorBuildsTheNextWaveWithinTheSpawnPoints()
    {
        StartStoryGame();
        Run("autorun off");
        WinAndContinue();
        // With autorun off, a won wave opens the wave editor, and the wave number does not advance
        // until the editor starts it.
        Assert.True(W.SelectWaveScreen.activeSelf);
        Assert.Equal(1, W.CurrentWave);
        // 3 thieves leave room for 4 of the 7 enemy slots: 8 mages step back to 4.
        Run("slide ThiefSlider 3", "slide MageSlider 8");
        Assert.Equal(4, Commands.Find("MageSlider").GetComponent<UnityEngine.UI.Slider>().value);
        Assert.Equal("4", Commands.Find("MageCount").GetComponent<UnityEngine.UI.Text>().text);
        Run("click SelectWaveStartButton");
        Assert.False(W.SelectWaveScreen.activeSelf);
        // The new wave holds just the chosen kinds, 3 + 4 = 7 enemies.
        Assert.Equal(2, W.CurrentWave);
        Assert.Equal(new[] { "Mage(Clone)", "Thief(Clone)" }, W.Enemies.Select(e => e.name).Distinct().OrderBy(n => n));
        Assert.Equal(7, W.Enemies.Count);
        Run("autorun on");
        // ResetWaves returns to wave 1 with its 2 enemies.
        W.ResetWaves();
        Assert.Equal(1, W.CurrentWave);
        Assert.Equal(2, W.Enemies.Count);
    }
}
