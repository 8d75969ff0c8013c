/*
 * Exercises the player's controls through touch, move, release and wait commands and through
 * Host's finger and pointer calls. Alone enters the story game with every enemy deactivated, so
 * the sword moves only by input and physics. The tests cover the joypad's target and gravity fade,
 * the stun and threshold cut-offs, the stab wind-up in slow motion, the throw and its refill, the
 * floating stick, the double-sword sticks, and that each stick tracks its own pointer id.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The joypad, stab, throw and the other sticks.
public class PlayerControlsTests : GameTest
{
    /// <summary>
    /// These shorthands are read from GameScene on every access, so they always reach the current
    /// player objects.
    /// </summary>
    static Rigidbody2D Handle => GameScene.Player.Handle;
    static Rigidbody2D Blade => GameScene.Player.Blade;
    static SwordController Control => GameScene.PlayerControl;
    static HeadController Head => GameScene.PlayerHead;

    // The story game with its enemies switched off (they still count as throw targets).
    static void Alone()
    {
        StartStoryGame();
        GameScene.Waves.Enemies.ForEach(e => e.gameObject.SetActive(false));
    }

    static GameObject Find(string name) => Commands.Find(name);

    [Fact]
    public void JoypadSteersTheHandleAndReleaseRunsGravityDown()
    {
        Alone();
        var target = Control.JoystickTarget;
        Run("touch Joypad 500 200");
        // Touches at x 350 and 305 give Force 0.5 and 0.05, which puts the joypad centre at x 300
        // with a 100 px reach; a touch at 500 is therefore clamped to the rim, and a full push
        // sets the target three units ahead of the handle.
        Assert.Equal(new Vector3(100, 0, 0), Find("JoypadNipple").transform.localPosition);
        Assert.Equal(3f, target.position.x - Handle.position.x, 1);
        Run("wait 0.5");
        float full = Handle.position.x;
        Assert.True(full > 2);
        Assert.True(target.GetComponent<SpriteRenderer>().color.a > 0.5f);
        Assert.Equal(1, Handle.gravityScale);
        // Release pulls the target back onto the handle.
        Run("release");
        Assert.True((Handle.position - (Vector2)target.position).magnitude < 0.5f);
        Run("wait 1");
        // After release, gravity fades from 1 to about half at one second and reaches 0 by 2.1 s.
        Assert.InRange(Handle.gravityScale, 0.4f, 0.6f);
        Run("wait 1.1");
        Assert.Equal(0, Handle.gravityScale);
        // A half push: Force 0.5 and a slower sword.
        float x = Handle.position.x;
        Run("touch Joypad 350 200", "wait 0.5");
        Assert.Equal(0.5f, DoubleJoystickController.Force, 3);
        // Over the same half second, the half push moves the handle at least 0.5 units but less
        // than three quarters of the full push's distance.
        Assert.InRange(Handle.position.x - x, 0.5f, full * 0.75f);
    }

    [Fact]
    public void NoPushWhileStunnedOrInsideTheThreshold()
    {
        Alone();
        // While stunned, even a full push held for half a second leaves the handle at x 0.
        GameScene.PlayerStun.Stun(1);
        Run("touch Joypad 500 200", "wait 0.5");
        Assert.Equal(0, Handle.position.x, 3);
        // Force 0.05 puts the target 0.15 off, inside TargetThreshold 0.25 (squared); 0.2 does not.
        Run("release", "wait 1", "touch Joypad 305 200", "wait 0.5");
        Assert.Equal(0, Handle.position.x, 3);
        Run("touch Joypad 320 200", "wait 0.5");
        Assert.True(Handle.position.x > 0.1f);
    }

    [Fact]
    public void StabWindsUpInSlowMotionThenStabsAndRefills()
    {
        Alone();
        var collider = Blade.GetComponent<PolygonCollider2D>();
        var image = Find("StabButton").GetComponent<Image>();
        Run("touch StabButton 1430 80", "wait 0.5");
        // Holding the stab button slows time and grows the prepare effect; during the wind-up the
        // blade's collider is off and the head is immortal.
        Assert.True(Time.timeScale < 0.5f && Find("PrepareEffect").transform.localScale.x > 0.3f);
        Assert.True(!collider.enabled && Head.Immortal);
        Run("move 1500 80", "wait 0.1");
        // Dragging 70 px right of the touch point aims the wind-up, which turns the blade to about
        // -24.5.
        Assert.Equal(-24.5f, Blade.rotation, 1);
        var start = Blade.position;
        Run("release");
        Assert.True(Time.timeScale == 1 && collider.enabled && Control.StabBlade.activeSelf);
        // The stab empties the button's fill, and within 0.3 s the blade moves more than half a
        // unit along its own up direction.
        Assert.Equal(0, image.fillAmount);
        Run("wait 0.3");
        Assert.True(Vector2.Dot(Blade.position - start, Blade.transform.up) > 0.5f);
        Run("touch StabButton 1430 80");
        // A press straight after the stab does not open RotatorScreen.
        Assert.False(Find("RotatorScreen").activeSelf);
        Run("release", "wait 3.2");
        // About 3.5 s after the stab the fill is back at 1 and the button is interactable again.
        Assert.True(image.fillAmount == 1 && image.GetComponent<Button>().interactable);
        // Held on: the stab fires when the wind-up runs out.
        Run("touch StabButton 1430 80", "wait 1.4");
        // At 1.4 s the wind-up is still running; by 1.6 s it has run out, the stab has fired and
        // time is back at normal speed.
        Assert.False(Control.StabBlade.activeSelf);
        Run("wait 0.2");
        Assert.True(Control.StabBlade.activeSelf && Time.timeScale == 1);
    }

    [Fact]
    public void ThrowSpinsTheBladeAtTheNearestEnemyAndRefills()
    {
        Alone();
        // With enemy 1 gone, the throw's target lies to the left, where the blade is found after
        // 0.7 s.
        Object.Destroy(GameScene.Waves.Enemies[1].gameObject);
        var image = Find("ThrowButton").GetComponent<Image>();
        Run("click ThrowButton");
        // The head is immortal only at the start of the throw; by 0.7 s it can be hit again while
        // the blade still spins faster than 300.
        Assert.True(Blade.GetComponent<BladeController>().ThrowAttack && Head.Immortal);
        Run("wait 0.7");
        Assert.False(Head.Immortal);
        Assert.True(Blade.position.x < -1 && Mathf.Abs(Blade.angularVelocity) > 300);
        Run("wait 2.3");
        // The refill is about half done 3 s after the throw and complete by 5.1 s, when IsThrowing
        // is false again.
        Assert.InRange(image.fillAmount, 0.3f, 0.7f);
        Run("wait 2.1");
        Assert.True(!Control.IsThrowing && image.fillAmount == 1);
    }

    [Fact]
    public void NoThrowWhileStunnedThrowingOrWithoutEnemies()
    {
        Alone();
        var powers = Find("ActionButtons").GetComponent<PowerButtons>();
        GameScene.PlayerStun.Stun(1);
        powers.ThrowAtClosest();
        Assert.False(Control.IsThrowing);
        Run("wait 1.1");
        // The first call after the stun throws; the second comes one second into that throw and
        // starts nothing, since a new throw would have made the head immortal.
        powers.ThrowAtClosest();
        Run("wait 1");
        powers.ThrowAtClosest();
        Assert.False(Head.Immortal);
        GameScene.Waves.Enemies.ForEach(e => Object.Destroy(e.gameObject));
        // Waits out the running throw and its refill; with every enemy destroyed, the next call
        // still starts no throw.
        Run("wait 4.1");
        Assert.False(Control.IsThrowing);
        powers.ThrowAtClosest();
        Assert.False(Control.IsThrowing);
    }

    [Fact]
    public void OtherSticksMoveTheirTargetsAndTheDoubleSword()
    {
        Alone();
        var sprite = Find("FloatingStickSprite").GetComponent<Image>();
        var target = Find("FloatingStickTarget").transform;
        Run("touch FloatingStick 700 400", "move 750 400");
        Assert.True(sprite.enabled);
        // The sprite stays where the finger first touched, not where it moved to.
        Assert.Equal(new Vector3(700, 400, 0), sprite.transform.position);
        // Half the sprite's half-width: 480 px right of the centre, 6.22 units.
        Assert.Equal(6.22f, target.position.x, 2);
        Run("release");
        Assert.False(sprite.enabled);
        Assert.Equal(Handle.transform.position, target.position);

        var handle = Find("DoubleSwordHandle").GetComponent<Rigidbody2D>();
        var blade = Find("DoubleSwordBlade").GetComponent<Rigidbody2D>();
        float x = handle.position.x;
        // After "controls sticks", a push on MoveStick turns the double sword's gravity off and
        // carries its handle more than two units right within half a second.
        Run("controls sticks", "touch MoveStick 300 540", "wait 0.5");
        Assert.True(handle.gravityScale == 0 && handle.position.x > x + 2);
        Run("release", "wait 0.1");
        // Release gives gravity back within 0.1 s, unlike the joypad's slow fade.
        Assert.Equal(1, handle.gravityScale);
        Run("touch DoubleStick 1820 540", "wait 1");
        // Holding DoubleStick at x 1820 turns the blade to between -75 and -100 with its gravity
        // off.
        Assert.True(blade.rotation < -75 && blade.rotation > -100 && blade.gravityScale == 0);
    }

    /// <summary>
    /// Finger 1 presses the stick's centre beside finger 0, finger 0 lifts and finger 1 moves by the
    /// offset; then the mouse (pointer -1) does the same.
    /// </summary>
    static void SecondFingerThenMouse(string stick, Vector2 offset, System.Func<bool> moved)
    {
        var go = Find(stick);
        Vector2 at = go.transform.position;
        // Finger 0 rests far from the stick, so the stick has to follow finger 1 by its id rather
        // than take the first touch.
        Host.SetFingers(new Touch { fingerId = 0, position = new Vector2(1800, 1000) }, new Touch { fingerId = 1, position = at });
        Host.PointerDown(go, at, 1);
        Host.Frame();
        // Only finger 1 is left, moved by the offset; the stick must still track it after finger 0
        // has lifted.
        Host.SetFingers(new Touch { fingerId = 1, position = at + offset });
        Host.Run(0.1f);
        Assert.True(moved(), stick + " finger");
        Host.SetFingers();
        Host.PointerUp(go, at + offset, 1);
        // With no fingers down, the mouse position drives the press made with pointer id -1.
        Host.SetMouse(at + offset);
        Host.PointerDown(go, at, -1);
        Host.Run(0.1f);
        Assert.True(moved(), stick + " mouse");
        Host.PointerUp(go, at + offset, -1);
    }

    [Fact]
    public void SticksFollowTheirOwnFingerAndTheMouse()
    {
        Alone();
        SecondFingerThenMouse("Joypad", new Vector2(100, 0), () => DoubleJoystickController.Force > 0.9f);
        SecondFingerThenMouse("FloatingStick", new Vector2(50, 0), () => Find("FloatingStickTarget").transform.position.x > 6);
        Run("controls sticks");
        // MoveStick works only after the controls switch; its target has to end up more than 1.5
        // units past the double-sword handle.
        SecondFingerThenMouse("MoveStick", new Vector2(100, 0), () => Find("MoveStickTarget").transform.position.x > Find("DoubleSwordHandle").transform.position.x + 1.5f);
    }
}
