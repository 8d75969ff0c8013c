/*
 * Checks the scene's props against the player's blade and game time: the breakable box and hay
 * stack, the bouncer's turns, the spawner and respawner, the speed limiter, the image animator and
 * the transform reset on a boss wing. Swing puts the blade 1.3 units right of a prop with the
 * handle one unit below, sets its spin and runs one frame, so the hit is resolved before it
 * returns. Count finds clones by the "(Clone)" suffix that Unity adds to instantiated copies. Some
 * tests change a prop before StartStoryGame so the change holds from the start of play.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PropsTests : GameTest
{
    static GameObject Find(string name) => Commands.Find(name);

    static int Count(string name) => Host.SceneObjects.Count(g => g.name == name + "(Clone)");

    // The player's blade (not its head) beside the prop, spinning at w.
    static Rigidbody2D Swing(GameObject prop, float w)
    {
        var blade = GameScene.Player.Blade;
        var at = prop.transform.position + new Vector3(1.3f, 0);
        GameScene.Player.Handle.transform.position = at + Vector3.down;
        blade.transform.position = at;
        blade.angularVelocity = w;
        Host.Frame();
        return blade;
    }

    [Fact]
    public void FastBladeBreaksTheBoxSlowOneBouncesBack()
    {
        StartStoryGame();
        var box = Find("BreakableBox");
        var blade = Swing(box, 100);
        // A spin of 100 bounces the blade back, turning its spin negative, and leaves the box
        // whole.
        Assert.True(blade.angularVelocity < 0);
        Assert.True(box != null);
        Swing(Find("HayStack"), 0);
        Swing(box, 600);
        // A spin of 600 destroys the box; Unity's == treats a destroyed object as equal to null,
        // which is what this check relies on.
        Assert.True(box == null);
        var left = Find("BoxPieceLeft(Clone)").GetComponent<Rigidbody2D>();
        var right = Find("BoxPieceRight(Clone)").GetComponent<Rigidbody2D>();
        Assert.True(left.position.x < right.position.x);
        // The two pieces spawn left and right of each other and fly off with different velocities.
        Assert.NotEqual(left.velocity, right.velocity);
        Assert.Equal(1, Count("BoxBreakParticles"));
        Run("wait 1");
        // The break particles are gone within a second.
        Assert.Equal(0, Count("BoxBreakParticles"));
    }

    [Fact]
    public void BladeSplitsTheHayStack()
    {
        StartStoryGame();
        var hay = Find("HayStack");
        // A spin of 100, which only bounced off the box, is enough to split the hay stack.
        Swing(hay, 100);
        Assert.True(hay == null);
        Assert.Equal(9.5f, Find("HayHalfRight(Clone)").transform.position.x, 1);
        Assert.Equal(1, Count("HayHalfLeft"));
    }

    [Fact]
    public void BouncerTurnsPastItsRolledBorders()
    {
        StartStoryGame();
        var bouncer = Find("Bouncer").GetComponent<Bouncer>();
        bouncer.ToTheRight = true;
        // At x 29 the bouncer keeps heading right; at 61 it turns, flips its scale to -1 and moves
        // back; at -61 it heads right again.
        bouncer.transform.position = new Vector3(29, 10);
        Run("wait 0.1");
        Assert.True(bouncer.ToTheRight);
        Assert.Equal(1, bouncer.transform.localScale.x);
        bouncer.transform.position = new Vector3(61, 10);
        Run("wait 0.1");
        Assert.False(bouncer.ToTheRight);
        Assert.Equal(-1, bouncer.transform.localScale.x);
        Assert.True(bouncer.transform.position.x < 61);
        bouncer.transform.position = new Vector3(-61, 10);
        Run("wait 0.1");
        Assert.True(bouncer.ToTheRight);
    }

    [Fact]
    public void SpawnerWaitsForItsCrateWhichBottomDestroyerEnds()
    {
        Find("Spawner").GetComponent<Spawner>().Frequency = 2;
        // The crate already in the scene holds off new spawns despite Frequency 2; once the bottom
        // destroyer removes it, about 5.2 s in, a single new one takes its place.
        var crate = Find("SpawnedCrate(Clone)");
        StartStoryGame();
        Run("wait 4");
        Assert.Equal(1, Count("SpawnedCrate"));
        Assert.True(crate != null);
        Run("wait 1.2");
        Assert.True(crate == null);
        Assert.Equal(1, Count("SpawnedCrate"));
    }

    [Fact]
    public void RespawnerCountsOnlyOffScreen()
    {
        var respawner = Find("Respawner").GetComponent<Respawner>();
        // At the origin the spawn point is on screen, so no bird appears in five seconds; at (-16,
        // 4) one is spawned as a child of the respawner within 5.2 s, and still only one exists
        // five seconds later.
        respawner.spawnPosition = Vector3.zero;
        StartStoryGame();
        Run("wait 5");
        Assert.Equal(0, Count("RespawnedBird"));
        respawner.spawnPosition = new Vector3(-16, 4);
        Run("wait 5.2");
        Assert.Equal(respawner.transform, Find("RespawnedBird(Clone)").transform.parent);
        Run("wait 5");
        Assert.Equal(1, Count("RespawnedBird"));
    }

    [Fact]
    public void LimiterCapsSpeedAndSpinUnlessZero()
    {
        var blade = GameScene.Player.Blade;
        blade.velocity = new Vector2(100, 0);
        blade.angularVelocity = -5000;
        Host.Frame();
        // In one frame a speed of 100 is cut to 15 and a spin of -5000 to -1500.
        Assert.Equal(15, blade.velocity.x, 3);
        Assert.Equal(-1500, blade.angularVelocity);
        try
        {
            // A limit of 0 turns the speed cap off, so the speed stays at 100; finally puts 225
            // back even when an assertion fails.
            AdsTests.Set(SettingType.LinearVelocityLimit, 0);
            blade.velocity = new Vector2(100, 0);
            Host.Frame();
            Assert.Equal(100, blade.velocity.x);
        }
        finally
        {
            AdsTests.Set(SettingType.LinearVelocityLimit, 225);
        }
    }

    [Fact]
    public void ImageAnimatorPlaysFramesAndHoldsItsRotation()
    {
        StartStoryGame();
        var blood = GameScene.PlayerHead.SpriteBlood;
        var renderer = blood.GetComponent<SpriteRenderer>();
        // The blade is turned 90 degrees, yet the blood's rotation stays at 0.
        GameScene.Player.Blade.transform.rotation = Quaternion.Euler(0, 0, 90);
        blood.Play();
        Assert.Equal("BloodFrame1", renderer.sprite.name);
        Host.Frame();
        // One frame jumps from frame 1 to frame 11; the next frame ends the run and hides the
        // renderer.
        Assert.Equal("BloodFrame11", renderer.sprite.name);
        Assert.Equal(0, blood.transform.eulerAngles.z, 2);
        Host.Frame();
        Assert.False(renderer.enabled);
        // RunOnAwake plays as the object comes.
        blood.RunOnAwake = true;
        Assert.True(Object.Instantiate(blood.gameObject).GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void TransformControllerPutsTheWingBack()
    {
        StartStoryGame();
        // Wave 4's first respawn entry is instantiated with its AIBrain off, so only the reset
        // moves the wing.
        var king = Object.Instantiate(GameScene.Waves.Waves[4].SwordsToRespawn[0]);
        king.GetComponent<AIBrain>().enabled = false;
        var wing = king.GetComponent<AIHumanKingAngelBOSSBrain>().LeftWing;
        var pose = wing.transform.localPosition;
        var reset = wing.GetComponent<TransformController>();
        wing.transform.localPosition = pose + Vector3.left;
        reset.ResetToDefault();
        Assert.Equal(pose, wing.transform.localPosition);
        wing.transform.localPosition = pose + Vector3.left;
        // With no arguments the reset is immediate; with (true, 1) the wing eases back, still 0.1
        // to 0.9 short at 0.5 s and home by 1.1 s.
        reset.ResetToDefault(true, 1);
        Run("wait 0.5");
        Assert.InRange(wing.transform.localPosition.x, pose.x - 0.9f, pose.x - 0.1f);
        Run("wait 0.6");
        Assert.Equal(pose, wing.transform.localPosition);
    }
}
