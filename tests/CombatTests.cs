using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Hits, combo, health and death, slow motion, stun.
public class CombatTests : GameTest
{
    static ComboController Combo => GameScene.Combo;
    static BladeController Blade => GameScene.Player.Blade.GetComponent<BladeController>();
    static StabBladeController Stab => GameScene.PlayerControl.StabBlade.GetComponent<StabBladeController>();
    static SwordHealth Health => GameScene.PlayerHealth;
    static HeadController Head => GameScene.PlayerHead;
    static Vector3 Camera0 = new Vector3(0, 0, -10);
    /// <summary>
    /// The group framing size, which slow motion changes: 0.5 normally, 0.8 during a kill's slow
    /// motion.
    /// </summary>
    static float Framing => ((CinemachineFramingTransposer)Object.FindObjectOfType<CinemachineVirtualCamera>().Body).m_GroupFramingSize;

    // The story game with one still enemy (brain off); the other one is switched off.
    static BaseSwordManipulator Foe()
    {
        StartStoryGame();
        var enemies = GameScene.Waves.Enemies;
        enemies[1].gameObject.SetActive(false);
        enemies[0].GetComponent<AIBrain>().enabled = false;
        return enemies[0];
    }

    static void Put(BaseSwordManipulator foe, float x, float y)
    {
        foe.transform.position = new Vector3(x, y);
        // One frame so that contacts at the new place are handled.
        Host.Frame();
    }

    // Only the two blades meet; the player's spins at the given speed.
    static void Clash(BaseSwordManipulator foe, float spin)
    {
        // Far away first, so the next placement is a fresh contact.
        Put(foe, 20, 0);
        GameScene.Player.Blade.angularVelocity = spin;
        Put(foe, 1.6f, 0);
    }

    [Fact]
    public void FastBladeSparksSoundsAndHurtsTheHeadUnderTheHitBlade()
    {
        var foe = Foe();
        Clash(foe, 1000);
        Assert.True(Blade.Sparks.isPlaying);
        Assert.InRange(Blade.Sparks.transform.position.x, 0.2f, 1.2f);
        Assert.NotNull(Blade.GetComponent<AudioSource>().clip);
        // 40 minus the base blade damage 5. The hit also raises the combo to 1.
        Assert.Equal(35, foe.GetComponent<SwordHealth>().CurrentHealth);
        Assert.Equal(1, Combo.AdditionalBladeDamage());
        // The bar scales with health: 35 / 40 = 0.875.
        Assert.Equal(0.875f, Commands.Find("SwordsmanHealthBarFill").transform.localScale.x);
    }

    [Fact]
    public void SlowBladeDoesNothingAndAThrowHitDealsThrowDamage()
    {
        var foe = Foe();
        var health = foe.GetComponent<SwordHealth>();
        Clash(foe, 100);
        Assert.Equal(40, health.CurrentHealth);
        Assert.False(Blade.Sparks.isPlaying);
        Blade.ThrowAttack = true;
        Combo.AddCombo();
        Clash(foe, 1000);
        // The throw deals 15 plus the combo's 1. The hit then raises the combo to 2.
        Assert.Equal(new[] { 40 - 15 - 1f, 2 }, new[] { health.CurrentHealth, Combo.AdditionalBladeDamage() });
    }

    [Fact]
    public void TouchingBladesHurtTheOtherSidesMortalHead()
    {
        var foe = Foe();
        var health = foe.GetComponent<SwordHealth>();
        Combo.AddCombo();
        Combo.AddCombo();
        Head.Immortal = true;
        Run("wait 0.1");
        // Each head touches the other blade: the player's deals 5 + 3 x combo, the foe's 6.
        Put(foe, 1, 0.2f);
        // Combo 2 gives 5 + 3 × 2 = 11, so 40 − 11 = 29. The immortal player keeps 100.
        Assert.Equal(new[] { 29f, 100 }, new[] { health.CurrentHealth, Health.CurrentHealth });
        Put(foe, 20, 0);
        Head.Immortal = false;
        health.Head.Immortal = true;
        Put(foe, 1, 0.2f);
        // The player's 6 gives 100 − 6 = 94, and the player's hit ends the combo.
        Assert.Equal(new[] { 29f, 94, 0 }, new[] { health.CurrentHealth, Health.CurrentHealth, Combo.AdditionalBladeDamage() });
        Assert.Equal(0.94f, Health.HealthImage.fillAmount, 3);
        Assert.NotEqual(Camera0, Camera.main.transform.position);
    }

    [Fact]
    public void StabBladeHurtsByDistanceAndKnocksTheBladeAway()
    {
        var foe = Foe();
        var center = Stab.center.position;
        Assert.Equal(Stab.MaxDamage, Stab.GetDamage(center));
        // Damage falls off linearly to 0 at 3 units, so 1.5 away gives half.
        Assert.Equal(Stab.MaxDamage / 2, Stab.GetDamage(center + new Vector3(1.5f, 0)), 3);
        Assert.Equal(0, Stab.GetDamage(center + new Vector3(0, 4)));
        // Upside down above the blade: its head 0.8 from the stab's center, its blade 1.
        foe.transform.rotation = Quaternion.Euler(0, 0, 180);
        Put(foe, 0, 2.2f);
        Combo.AddCombo();
        GameScene.PlayerControl.Stab();
        Host.Frame();
        // The game's first stab, one step in: StabHeadDamage and StabBladeDamage with the combo's 3
        // and 1, falling off by where the head and the blade met it.
        float Falloff(Transform part) => 1 - ((Vector2)(part.position - Stab.center.position)).magnitude / 3;
        var damage = (SettingsManager.GetFloatValue(SettingType.StabHeadDamage) + 3) * Falloff(foe.GetComponentInChildren<HeadController>().transform)
            + (SettingsManager.GetFloatValue(SettingType.StabBladeDamage) + 1) * Falloff(foe.Blade.transform);
        Assert.Equal(40 - damage, foe.GetComponent<SwordHealth>().CurrentHealth, 3);
        Assert.Equal(2, Combo.AdditionalBladeDamage());
        // The stab also knocks the blade upward.
        Assert.True(foe.Blade.velocity.y > 1);
    }

    [Fact]
    public void ComboShowsTextSpritesAndEdgesRaisesDamageAndEndsOnAPlayerHit()
    {
        StartStoryGame();
        var edges = new List<string>();
        var sprites = new HashSet<string>();
        // A fixed seed keeps the random sprite picks repeatable.
        Random.InitState(1);
        for (int i = 1; i <= 26; i++)
        {
            var edge = Combo.ComboEdgeEffect.sprite;
            Combo.AddCombo();
            if (i != 2)
            {
                Assert.Equal(i == 1 ? "" : "x" + i, Combo.ComboText.text);
            }
            sprites.Add(Combo.ComboImage.sprite?.name);
            if (Combo.ComboEdgeEffect.sprite != edge)
            {
                edges.Add(i + Combo.ComboEdgeEffect.sprite.name);
            }
        }
        // A new edge sprite appears every fifth combo.
        Assert.Equal(new[] { "5ComboEdge5", "10ComboEdge10", "15ComboEdge15", "20ComboEdge20", "25ComboEdge25" }, edges);
        Assert.Contains("ComboSprite3", sprites);
        Assert.True(Combo.FirstComboFire.isPlaying && Combo.MaximalComboFire.isPlaying);
        GameScene.PlayerControl.Stab();
        Host.Frame();
        // After 26 combos, blade damage rises by 26, and total and stab damage by 3 × 26 = 78.
        Assert.Equal(new[] { 5 + 26f, 5 + 78f, 10 + 26f, 25 + 78f }, new[] { Blade.BladeDamage, Blade.Damage, Stab.MaxBladeDamage, Stab.MaxDamage });
        Health.MakeMortal();
        Head.GetAHit(1, false);
        Assert.True(Combo.AdditionalHeadDamage() == 0 && Combo.ComboText.text == "" && !Combo.FirstComboFire.isPlaying);
    }

    [Fact]
    public void EnemyDiesOnceIntoMovingPiecesAndTheKillSlowsTime()
    {
        var foe = Foe();
        var health = foe.GetComponent<SwordHealth>();
        var marker = foe.GetComponentInChildren<EnemyMarkerConnector>().Marker;
        foe.Blade.velocity = new Vector2(3, 0);
        health.Head.GetAHit(30, false);
        Assert.Equal(10, health.CurrentHealth);
        health.Head.GetAHit(30, false);
        health.Head.GetAHit(30, false);
        Assert.Equal(0, health.CurrentHealth);
        var pieces = Host.SceneObjects.Where(o => o.name == "DeadBlade(Clone)").ToList();
        // The two later hits on a dead enemy must not spawn more pieces.
        Assert.Single(pieces);
        // Each piece moves 4 faster than the blade's own velocity.
        Assert.Equal(4, (pieces[0].GetComponent<Rigidbody2D>().velocity - new Vector2(3, 0)).magnitude, 3);
        Host.Frame();
        // The marker and the blade go after one frame, while the body stays a while longer.
        Assert.True(marker == null && foe.Blade == null && foe != null);
        Assert.Null(Object.FindObjectOfType<CinemachineTargetGroup>().m_Targets[1].target);
        Run("wait 0.8");
        // Fixed step 0.02 × 0.2 = 0.004.
        Assert.Equal(new[] { 0.2f, 0.004f, 0.8f }, new[] { Time.timeScale, Time.fixedDeltaTime, Framing }, new Near());
        Run("wait 4");
        Assert.True(foe == null);
    }

    [Fact]
    public void DeadPlayerHidesAndComesBackWithHalfHealthAndBleedsAgain()
    {
        StartStoryGame();
        Head.GetAHit(150, false);
        // A hit above the remaining health leaves 0, not a negative value.
        Assert.Equal(0, Health.CurrentHealth);
        Assert.False(GameScene.Player.Blade.gameObject.activeSelf);
        Assert.Equal(MainGameManager.GameState.Stop, MainGameManager.State);
        Host.Frame();
        Health.ResetHealth(true);
        // Reviving with true gives half of 100.
        Assert.True(Health.CurrentHealth == 50 && GameScene.Player.Handle.gameObject.activeSelf);
        // The blood was playing when the blade went: it plays again.
        Head.GetAHit(1, false);
        Assert.True(Head.SpriteBlood.GetComponent<SpriteRenderer>().enabled);
        // The player's health setting fills a new scene's player from the start.
        AdsTests.Set(SettingType.PlayerHealth, 80);
        try
        {
            Host.LoadScene(GameScene.GameSceneName);
            Host.Frame();
            Assert.Equal(80, Health.CurrentHealth);
        }
        finally
        {
            AdsTests.Set(SettingType.PlayerHealth, 100);
        }
    }

    [Fact]
    public void ImmortalityLastsItsTimeOrUntilMakeMortal()
    {
        Foe();
        Health.MakeImmportalFor(0.5f);
        // The longer of the two periods wins, so at 0.7 the head is still immortal.
        Health.MakeImmportalFor(1);
        Run("wait 0.7");
        Head.GetAHit(10, false);
        Assert.Equal(100, Health.CurrentHealth);
        Run("wait 0.4");
        Assert.False(Head.Immortal);
        // A negative time means immortal until MakeMortal.
        Health.MakeImmportalFor(-1);
        Run("wait 2");
        Assert.True(Head.Immortal);
        Health.MakeMortal();
        Assert.False(Head.Immortal);
    }

    [Fact]
    public void SlowMotionPausesResumesAndStops()
    {
        Foe();
        SlowMoManager.StartSlowMotion();
        Run("wait 0.3", "click PauseButton", "wait 1");
        // Pausing sets the time scale to 0, even during slow motion.
        Assert.Equal(0, Time.timeScale);
        Run("click PauseCloseButton", "wait 1.1");
        Assert.Equal(0.2f, Time.timeScale, 3);
        Run("wait 1.2");
        Assert.Equal(new[] { 1, 0.02f, 0.5f }, new[] { Time.timeScale, Time.fixedDeltaTime, Framing }, new Near());
        SlowMoManager.StartSlowMotion();
        Run("wait 0.8");
        // With false, normal time is restored at once. Without it, normal time comes back within
        // 0.7 s.
        SlowMoManager.StopSlowMotion(false);
        Assert.Equal(new[] { 1, 0.02f, 0.5f }, new[] { Time.timeScale, Time.fixedDeltaTime, Framing });
        SlowMoManager.StartSlowMotion();
        Run("wait 0.8");
        SlowMoManager.StopSlowMotion();
        Run("wait 0.7");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SpellOnTheBladeStunsUntilItsGameTimeEnds()
    {
        Foe();
        var stun = GameScene.PlayerStun;
        var spell = GameScene.Waves.InfiniteEnemiesPrefabs[3].GetComponent<AIHumanMageBrain>().SpellPrefab;
        Object.Instantiate(spell, new Vector3(0.9f, -0.5f), Quaternion.identity).GetComponent<SpellController>().Shoot(Vector3.zero, 0, 7, 2, 0, 0);
        Host.Frame();
        Assert.True(stun.IsStunned && stun.ppFilter.bloom.settings.bloom.intensity == 2.5f);
        Assert.Equal("Stun", stun.StunnUIEffect.LastTrigger);
        Assert.NotEqual(Camera0, Camera.main.transform.position);
        Run("wait 1");
        stun.Stun(5);
        // Paused time does not count: the stun still holds 0.8 s after the pause and is over 0.3 s
        // later.
        Run("click PauseButton", "wait 2", "click PauseCloseButton", "wait 0.8");
        Assert.True(stun.IsStunned);
        Run("wait 0.3");
        Assert.False(stun.IsStunned || stun.ppFilter.bloom.settings.bloom.intensity > 0);
        Assert.Equal(Camera0, Camera.main.transform.position);
    }

    class Near : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => Mathf.Abs(a - b) < 1e-3f;
        /// <summary>
        /// One hash for all values, so near values are never kept apart by their hashes.
        /// </summary>
        public int GetHashCode(float a) => 0;
    }
}
