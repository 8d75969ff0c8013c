using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    /// <summary>Starts the story game with a first wave of these prefabs (names); its enemies.</summary>
    static BaseSwordManipulator[] Spawn(int seed, params string[] names)
    {
        // Overwrite wave 0 before the game starts, so the first wave spawns exactly these prefabs.
        var w = GameScene.Waves;
        w.Waves[0] = new WaveSettings { SwordsToRespawn = names.Select(Prefab).ToArray() };
        // Seed after the wave is set and before the start, so spawn positions and the enemies'
        // random rolls repeat from run to run.
        UnityEngine.Random.InitState(seed);
        StartStoryGame();
        return w.Enemies.ToArray();
    }

    static GameObject Prefab(string name)
    {
        var w = GameScene.Waves;
        // The boss prefab is not among the infinite-mode prefabs, so the first sword of wave 4 is
        // added to the search. First throws when no prefab has the name.
        return w.InfiniteEnemiesPrefabs.Append(w.Waves[4].SwordsToRespawn[0]).First(p => p.name == name);
    }

    static EmotionsController Emotions(BaseSwordManipulator e) => e.Blade.GetComponentInChildren<EmotionsController>();
    static string Face(BaseSwordManipulator e) => Emotions(e).GetComponent<SpriteRenderer>().sprite.name;
    static Vector2 Player => GameScene.PlayerControl.transform.position;
    /// <summary>
    /// Squared distance, so a limit of 4 means 2 units, 12.25 means 3.5 and 36 means 6.
    /// </summary>
    static float D2(BaseSwordManipulator e) => (e.Handle.position - Player).sqrMagnitude;
    static float Ang(Vector2 v) => Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;

    /// <summary>Runs frames until done; the (unscaled) seconds it took.</summary>
    static float Until(Func<bool> done, float max = 12)
    {
        float t = 0;
        // Time is summed from unscaled deltas, so slow motion or a time scale of 0 still counts
        // real seconds. If done is already true, no frame runs and 0 is returned.
        for (; !done(); t += Time.unscaledDeltaTime)
        {
            // Checked before each frame, so a condition that never comes true fails after max
            // seconds instead of looping forever.
            Assert.True(t < max, "timed out");
            Host.Frame();
        }
        return t;
    }

    /// <summary>Moves a sword (root and parts) so that its handle stands at the point, at rest.</summary>
    static void Place(BaseSwordManipulator s, float x, float y)
    {
        // Only the root is moved, by the handle's offset to the point, so the blade and handle
        // keep their layout around it.
        s.transform.position += new Vector3(x, y) - (Vector3)s.Handle.position;
        // Zero both bodies' motion so physics doesn't carry the sword off the point on the next
        // step.
        s.Handle.velocity = s.Blade.velocity = Vector2.zero;
        s.Handle.angularVelocity = s.Blade.angularVelocity = 0;
    }

    static void PlacePlayer(float x, float y) => Place(GameScene.Player, x, y);

    [Fact]
    public void SwordsmanLiftsThenApproachesSpinsAndBacksOff()
    {
        var e = Spawn(1, "Swordsman")[0];
        Assert.Equal(40, e.GetComponent<SwordHealth>().MaxHealth);
        var start = e.Handle.position;
        // The drag and damage values checked below are the ones in force after the first frame.
        Host.Frame();
        Assert.Equal(2, e.Blade.drag);
        Assert.Equal(1, e.Handle.angularDrag);
        Assert.Equal(6, e.Blade.GetComponent<BladeController>().Damage);
        // Far away in its first cooldown it only lifts; the cooldown started partway (≤ 1.5 s left).
        Host.Run(0.3f);
        Assert.True(e.Handle.position.y > start.y + 0.1f && Mathf.Abs(e.Handle.position.x - start.x) < 0.1f);
        // The lift ends and the sidewards approach starts within 1.8 s.
        Assert.True(Until(() => e.Handle.position.x > start.x + 0.3f) < 1.8f);
        Until(() => Face(e).EndsWith("Attacking"));
        // It attacks only from within 2 units of the player.
        Assert.True(D2(e) <= 4);
        Assert.Contains("face SwordsmanFaceAttacking", Commands.State());
        Host.Run(1f);
        Assert.True(Mathf.Abs(e.Blade.angularVelocity) > 100);
        // The attacking face lasts about 1 s.
        Assert.InRange(Until(() => Face(e).EndsWith("Default")), 0.9f, 1.1f);
        var d = D2(e);
        Host.Run(0.5f);
        // It backs off: the squared distance grows by more than 1 in half a second.
        Assert.True(D2(e) > d + 1);
    }

    [Fact]
    public void ThiefHoldsWaitsAimsAndStabsAlongTheDirectionTakenAtItsStart()
    {
        var e = Spawn(1, "Thief")[0];
        Until(() => Face(e).EndsWith("Attacking"));
        // The stab direction is captured as the attack starts. The player is then moved 5 up, and
        // the blade must keep flying along the old direction.
        var dir = Player - e.Blade.position;
        var player = Player;
        PlacePlayer(Player.x, Player.y + 5);
        Host.Run(0.2f);
        Assert.True(Vector3.Angle(e.Blade.velocity, dir) < 20);
        Assert.InRange(Until(() => Face(e).EndsWith("Default")), 0.2f, 0.4f);
        // Put the player back so the next aim and stab can happen.
        PlacePlayer(player.x, player.y);
        // Each wait lasts its own roll (≥ 1 s), then the aim (1 s).
        Assert.True(Until(() => Face(e).EndsWith("Attacking")) >= 2);
    }

    [Fact]
    public void CrossbowAimsShootsGoesAwayAndReloads()
    {
        var e = Spawn(1, "Crossbow")[0];
        var loaded = e.GetComponent<AIHumanCrossbowBrain>().Arrow;
        Until(() => Face(e).EndsWith("Attacking"));
        Until(() => Face(e).EndsWith("Default"));
        // The loaded arrow is hidden once it has been shot, until the reload shows it again.
        Assert.False(loaded.enabled);
        var arrow = Host.SceneObjects.Single(o => o.name == "Arrow(Clone)").GetComponent<Rigidbody2D>();
        // The shot arrow must stick to the player and turn static within 2 s.
        Until(() => arrow.bodyType == RigidbodyType2D.Static, 2);
        Assert.StartsWith("Player", arrow.transform.parent.name);
        Assert.False(arrow.GetComponent<BoxCollider2D>().enabled);
        Until(() => loaded.enabled);
        // It reloads only once at least 6 units away (36 squared).
        Assert.True(D2(e) >= 36);
        var d = D2(e);
        Host.Run(3f);
        Assert.True(D2(e) < d);
    }

    [Fact]
    public void ArrowBouncesOffBladesAndSticksToTheHeadMakingTheShooterHappy()
    {
        var e = Spawn(1, "Crossbow")[0];
        // The brain is off, so only the hand-made arrow below acts.
        e.GetComponent<AIBrain>().enabled = false;
        var arrow = UnityEngine.Object.Instantiate(e.GetComponent<AIHumanCrossbowBrain>().ArrowPrefab, new Vector3(4, 0.2f), Quaternion.identity).GetComponent<ArrowController>();
        // No gravity, so the arrow flies level at 8 units per second from x 4 towards the player.
        arrow.GetComponent<Rigidbody2D>().gravityScale = 0;
        arrow.shooterEmotion = Emotions(e);
        arrow.Fire(new Vector2(-8, 0));
        Until(() => arrow.transform.parent != null, 1);
        // 100 minus one hit of 10.
        Assert.Equal(90, GameScene.PlayerHealth.CurrentHealth);
        Assert.Equal(GameScene.PlayerHead.transform.position, arrow.transform.position);
        Assert.Equal("PlayerBlade", arrow.transform.parent.name);
        Assert.EndsWith("Happy", Face(e));
        // The happy face goes back after about 3 s.
        Assert.InRange(Until(() => !Face(e).EndsWith("Happy")), 2.9f, 3.1f);
    }

    [Fact]
    public void MageCastsInsideItsBandAndTheSpellStunsThePlayer()
    {
        var e = Spawn(2, "Mage")[0];
        Until(() => Face(e).EndsWith("Attacking"));
        // It casts only between 3.5 and 6 units from the player.
        Assert.InRange(D2(e), 12.25f, 36);
        Assert.True(e.GetComponent<AIHumanMageBrain>().SpellSpawn.isPlaying);
        Assert.InRange(Until(() => Face(e).EndsWith("Default")), 0.9f, 1.1f);
        var spell = Host.SceneObjects.Single(o => o.name == "Spell(Clone)").transform;
        var from = spell.position;
        var dir = Player - e.Handle.position;
        Host.Run(0.5f);
        // The spell flies straight at where the player was when it left.
        Assert.True(Vector3.Angle(spell.position - from, dir) < 5);
        // 2.8 to 3.2 units in 0.5 s is about 6 units per second.
        Assert.InRange((spell.position - from).magnitude, 2.8f, 3.2f);
        Until(() => GameScene.PlayerStun.IsStunned, 3);
        Assert.EndsWith("Happy", Face(e));
    }

    [Fact]
    public void SpellStunsTheBladeHurtsAStunnedOneOrTheHeadAndExplodes()
    {
        var mage = Spawn(1, "Mage")[0];
        var health = GameScene.PlayerHealth;
        void Cast(float y)
        {
            var spell = UnityEngine.Object.Instantiate(mage.GetComponent<AIHumanMageBrain>().SpellPrefab, new Vector3(3, y), Quaternion.identity);
            spell.GetComponent<SpellController>().Shoot(Vector3.left, 6, 10, 2, 6, 2.5f);
            Host.Run(0.6f);
        }
        // The first spell only stuns the blade: no damage, and it pushes the sword left.
        Cast(0);
        Assert.True(GameScene.PlayerStun.IsStunned);
        Assert.Equal(100, health.CurrentHealth);
        Assert.True(GameScene.Player.Handle.velocity.x < -0.5f);
        // A second spell on the stunned blade costs 10 health.
        Cast(0);
        Assert.Equal(90, health.CurrentHealth);
        // Wait for the stun to pass before the head is moved into the spell's path at y 4.
        Host.Run(2);
        GameScene.PlayerHead.transform.position = new Vector3(0, 4);
        Cast(4);
        Assert.Equal(80, health.CurrentHealth);
        // A head hit hurts but does not stun.
        Assert.False(GameScene.PlayerStun.IsStunned);
    }

    [Fact]
    public void KingAngelLasersAPlayerBelowUntilThePlayerIsAbove()
    {
        var e = Spawn(1, "KingAngel")[0];
        var king = e.GetComponent<AIHumanKingAngelBOSSBrain>();
        var head = e.GetComponent<SwordHealth>().Head;
        // The boss head is immortal during the laser attack, and still is after it.
        Assert.True(head.Immortal);
        Until(() => king.LaserChargeEffect.activeSelf);
        Assert.EndsWith("Attacking", Face(e));
        // The laser charges for about 1.5 s, and then the beam replaces the charge effect.
        Assert.InRange(Until(() => king.LaserBeam.gameObject.activeSelf), 1.4f, 1.6f);
        Assert.False(king.LaserChargeEffect.activeSelf);
        var health = GameScene.PlayerHealth.CurrentHealth;
        Host.Run(1f);
        // About 10 damage for one second of beam.
        Assert.InRange(health - GameScene.PlayerHealth.CurrentHealth, 8, 12);
        // The wing stays at -0.35 while the beam is on and is back at -0.6 about a second after it
        // ends.
        Assert.Equal(-0.35f, king.LeftWing.transform.localPosition.x, 2);
        var x = e.Handle.position.x;
        // A player 3 left and 3 below draws the boss left while it fires.
        PlacePlayer(x - 3, e.Handle.position.y - 3);
        Host.Run(0.5f);
        Assert.True(e.Handle.position.x < x - 0.2f);
        // A player 4 above ends the laser within one frame.
        PlacePlayer(e.Handle.position.x, e.Handle.position.y + 4);
        Host.Frame();
        Assert.False(king.LaserBeam.gameObject.activeSelf);
        Assert.EndsWith("Default", Face(e));
        Host.Run(1.1f);
        Assert.Equal(-0.6f, king.LeftWing.transform.localPosition.x, 2);
        Assert.True(head.Immortal);
    }

    [Fact]
    public void KingAngelFiresWingVolleysAtASidePlayerThenSuperHits()
    {
        var e = Spawn(1, "KingAngel")[0];
        var king = e.GetComponent<AIHumanKingAngelBOSSBrain>();
        var head = e.GetComponent<SwordHealth>().Head;
        // The player can't die here, so all volleys and the super hit can play out.
        GameScene.PlayerHead.Immortal = true;
        PlacePlayer(9, 2);
        // Where is deferred, so each use of arrows re-reads the scene: the later Count sees every
        // arrow spawned by then.
        var arrows = Host.SceneObjects.Where(o => o.name == "Arrow(Clone)");
        Until(() => arrows.Any());
        var v = arrows.Select(a => a.GetComponent<Rigidbody2D>().velocity).ToList();
        Assert.Equal(5, v.Count);
        Assert.Equal(5, arrows.First().GetComponent<BladeController>().Damage);
        // Five arrows 12° apart, measured from v[0]. The set holds both -24 and 24, so v[0] must
        // be the middle arrow.
        Assert.Equal(new[] { -24f, -12, 0, 12, 24 }, v.Select(x => (float)Math.Round(Mathf.DeltaAngle(Ang(v[0]), Ang(x)))).OrderBy(a => a));
        // Each arrow flies at about 14 units per second.
        Assert.All(v, x => Assert.InRange(x.magnitude, 13.5f, 14.5f));
        // Each arrow's up axis points along its flight.
        Assert.All(arrows, a => Assert.True(Vector2.Dot(a.transform.up, a.GetComponent<Rigidbody2D>().velocity.normalized) > 0.9f));
        Until(() => king.LaserBeam.gameObject.activeSelf, 8);
        // Three volleys of 5 come before the super laser.
        Assert.Equal(15, arrows.Count());
        // During the super hit the head can be hurt and the handle is fully frozen.
        Assert.False(head.Immortal);
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, e.Handle.constraints);
        // The beam lasts about 3 s. The constraints go back to rotation-only one frame later.
        Assert.InRange(Until(() => !king.LaserBeam.gameObject.activeSelf), 2.9f, 3.1f);
        Host.Frame();
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, e.Handle.constraints);
        // The head turns immortal again about 3 s after that.
        Assert.InRange(Until(() => head.Immortal), 2.9f, 3.1f);
    }

    [Fact]
    public void KingAngelSlashesAPlayerAboveWithTheStunningSuperBlade()
    {
        var e = Spawn(1, "KingAngel")[0];
        var blade = e.GetComponent<AIHumanKingAngelBOSSBrain>().SuperBlade;
        PlacePlayer(0.5f, 4);
        Until(() => blade.gameObject.activeSelf);
        Assert.Equal(12, blade.Damage);
        // Far below before it comes close: the boss turns to its laser and the blade goes.
        Vector2 above = GameScene.Player.Handle.position;
        // Player placed 6 units straight below the boss.
        PlacePlayer(e.Handle.position.x, e.Handle.position.y - 6);
        Host.Frame();
        Assert.False(blade.gameObject.activeSelf);
        Until(() => e.GetComponent<AIHumanKingAngelBOSSBrain>().LaserBeam.gameObject.activeSelf);
        PlacePlayer(above.x, above.y);
        Until(() => blade.gameObject.activeSelf);
        Until(() => GameScene.PlayerStun.IsStunned, 3);
        // At least one hit of 12 from 100.
        Assert.True(GameScene.PlayerHealth.CurrentHealth <= 88);
        Assert.EndsWith("Happy", Face(e));
        Until(() => !blade.gameObject.activeSelf);
    }

    [Fact]
    public void HealthAndDamageGrowPerCycle()
    {
        // Spawn only starts a game. The cycle is raised afterwards, so the swords made below pick
        // it up.
        Spawn(1, "Swordsman");
        SettingsManager.IncrementCycle();
        var names = new[] { "Swordsman", "Thief", "Crossbow", "Mage", "KingAngel" };
        var swords = names.Select(n => UnityEngine.Object.Instantiate(Prefab(n), new Vector3(0, 6), Quaternion.identity)).ToList();
        // One frame lets the new swords apply their stats.
        Host.Frame();
        // Swordsman health 40 becomes 60, and its damage 6 becomes 9: a factor of 1.5 in this
        // cycle.
        Assert.Equal(new[] { 60, 52.5f, 45, 52.5f, 225 }, swords.Select(s => s.GetComponent<SwordHealth>().MaxHealth));
        Assert.Equal(new[] { 9f, 12, 15 }, new[] { 0, 1, 4 }.Select(i => swords[i].GetComponent<BaseSwordManipulator>().Blade.GetComponent<BladeController>().Damage));
        Assert.Equal(15, swords[4].GetComponent<AIHumanKingAngelBOSSBrain>().LaserBeam.Damage);
    }

    [Fact]
    public void EnemiesStandStillWhileTheGameIsStopped()
    {
        var e = Spawn(1, "Thief")[0];
        Host.Run(1);
        // A 1000 hit kills the player and stops the game.
        GameScene.PlayerHead.GetAHit(1000, false);
        Host.Frame();
        Assert.Equal(MainGameManager.GameState.Stop, MainGameManager.State);
        // Motion is zeroed here, so any later movement could only come from the brain.
        Place(e, e.Handle.position.x, e.Handle.position.y);
        var at = e.Handle.position;
        Host.Run(1);
        Assert.Equal(at, e.Handle.position);
    }

    [Fact]
    public void EnemiesPushOffNearWallsAndOtherEnemyHandles()
    {
        var e = Spawn(1, "Thief", "Thief");
        // The player is far below, and e[0] stands at x -10.2 with nothing else nearby, so it
        // should push right.
        PlacePlayer(-10.2f, -5);
        Place(e[0], -10.2f, 3);
        Place(e[1], 5, 3);
        Host.Run(0.2f);
        Assert.True(e[0].Handle.velocity.x > 0.3f);
        // A wall 1.2 units to its right now balances that push, so its x speed stays near 0.
        var wall = new GameObject("TestWall") { layer = AIBrain.WallLayerId };
        wall.transform.position = new Vector3(-9, 3);
        wall.AddComponent<CircleCollider2D>().radius = 0.6f;
        Place(e[0], -10.2f, 3);
        Host.Run(0.2f);
        Assert.InRange(e[0].Handle.velocity.x, -0.05f, 0.05f);
        // Away from the origin the casts still run straight from the handle: a thin post on its left.
        wall.transform.position = new Vector3(6.4f, -4.5f);
        wall.GetComponent<CircleCollider2D>().radius = 0.1f;
        PlacePlayer(8, 3);
        Place(e[0], 8, -4.5f);
        Host.Run(0.2f);
        Assert.True(e[0].Handle.velocity.x > 0.3f);
        UnityEngine.Object.Destroy(wall);
        PlacePlayer(-6, -5);
        Place(e[0], -6, 3);
        // The second thief's handle is 0.6 units to the right, so e[0] should push off it to the
        // left.
        Place(e[1], -5.4f, 3);
        // The bodies roam while the sword's root stays at its spawn point: the search is around the handle.
        Vector3 handle = e[0].Handle.position, blade = e[0].Blade.position;
        // Lift the root 20 units, then put the handle and blade back, so only the root is
        // elsewhere.
        e[0].transform.position += new Vector3(0, 20);
        e[0].Handle.transform.position = handle;
        e[0].Blade.transform.position = blade;
        Host.Run(0.2f);
        Assert.True(e[0].Handle.velocity.x < -0.3f);
    }

    [Fact]
    public void ANewerFaceCancelsTheDelayedReturnToDefault()
    {
        var e = Spawn(1, "Swordsman")[0];
        var face = Emotions(e);
        // Happy is set to revert to the default face after 0.5 s. The newer Sad must cancel that,
        // and 0.7 s is past the delay.
        face.ShowEmotion(EmotionsController.Emotion.Happy, 0.5f);
        face.ShowEmotion(EmotionsController.Emotion.Sad);
        Host.Run(0.7f);
        Assert.EndsWith("Sad", Face(e));
    }

    [Fact]
    public void MarkerShowsAtTheScreenEdgeWhileItsEnemyIsOffScreenAndGoesWithIt()
    {
        StartStoryGame();
        var e = GameScene.Waves.Enemies[0];
        var marker = e.GetComponentInChildren<EnemyMarkerConnector>().Marker;
        Host.Frame();
        // The menu's wave went with its markers.
        Assert.Equal(GameScene.Waves.Enemies.Count, Host.SceneObjects.Count(o => o.GetComponent<EnemiesMarkers>() != null));
        Assert.False(marker.activeSelf);
        // Far enough to the right to be off screen.
        e.transform.position += new Vector3(30, 0);
        Host.Run(0.1f);
        Assert.True(marker.activeSelf);
        var at = ((RectTransform)marker.transform).anchoredPosition;
        Assert.Equal(980, at.x);
        // The marker y is relative to the screen centre, 540 on the 1080-high screen.
        Assert.True(Mathf.Abs(Camera.main.WorldToScreenPoint(e.Handle.position).y - 540 - at.y) < 5);
        e.transform.position -= new Vector3(30, 0);
        Host.Frame();
        Assert.False(marker.activeSelf);
        e.GetComponent<SwordHealth>().Head.GetAHit(1000, false);
        Host.Frame();
        // Unity's == reports a destroyed object as null, so the marker goes with its enemy.
        // Assert.Null would test the raw reference.
        Assert.True(marker == null);
    }
}
