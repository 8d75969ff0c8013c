/*
 * Tests for the settings screen that drive the game through text commands and check the results on
 * scene objects and saved preferences. Run sends commands and Output returns what one command
 * logged. Commands.Find looks objects up by name. Each case ends with PlayerPrefs.Save and a fresh
 * GameScene.Start, which shows that a choice made on the settings screen is read back on the next
 * start.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsScreenTests : GameTest
{
    /// <summary>
    /// Casts the found object's transform to RectTransform, so it only works for UI objects; any
    /// other transform throws an InvalidCastException.
    /// </summary>
    private static RectTransform Rect(string name)
    {
        return (RectTransform)Commands.Find(name).transform;
    }

    /// <summary>
    /// Volume 0 expects SoundOnText shown and SoundOffText hidden, and any other volume flips both.
    /// The button sprite is matched by its name.
    /// </summary>
    private static void AssertSound(float volume, string sprite)
    {
        Assert.Equal(sprite, Commands.Find("SoundButton").GetComponent<Image>().sprite.name);
        Assert.Equal(volume == 0, Commands.Find("SoundOnText").activeSelf);
        Assert.Equal(volume != 0, Commands.Find("SoundOffText").activeSelf);
    }

    [Fact]
    public void SoundButtonSwitchesEffectsAndANewStartKeepsTheChoice()
    {
        Run("click SettingsButton");
        AssertSound(0, "SoundOnSprite");
        // Output holds only what this one click logged, so the check proves the click itself set
        // efx_vol on the mixer.
        Assert.Contains("[AudioMixer] SetFloat efx_vol -80", Output("click SoundButton"));
        AssertSound(-80, "SoundOffSprite");
        // Saving before the restart lets the new start read the -80 choice back, which the
        // following AssertSound checks.
        PlayerPrefs.Save();
        GameScene.Start();
        Run("click SettingsButton");
        AssertSound(-80, "SoundOffSprite");
        Assert.Contains("[AudioMixer] SetFloat efx_vol 0", Output("click SoundButton"));
        AssertSound(0, "SoundOnSprite");
        // Escape and the close button must each hide the screen within 0.1 of waiting.
        Run("key Escape", "wait 0.1");
        Assert.False(Commands.Find("SettingsScreen").activeSelf);
        Run("click SettingsButton", "click SettingsCloseButton", "wait 0.1");
        Assert.False(Commands.Find("SettingsScreen").activeSelf);
    }

    [Fact]
    public void LayoutPanelSizesMovesAndStoresTheControls()
    {
        // Defaults before any change: size factor 1 and joypad x at 300.
        Assert.Equal(1, PlayerPrefs.GetFloat("UI_SETTINGS_SIZE"));
        Assert.Equal(300, PlayerPrefs.GetFloat("UI_SETTINGS_Joypad_x"));
        // The drag starts at (300, 200), the joypad's default spot, and ends at (400, 300), where
        // the joypad should then sit.
        Run("click SettingsButton", "click LayoutButton", "slide LayoutSizeSlider 1.5", "touch Joypad 300 200", "move 400 300", "release");
        // Sizes scale by the slider: the joypad goes from 300 to 300 × 1.5 = 450, and the throw
        // button ends at 375, which is 250 × 1.5.
        Assert.Equal(new Vector2(450, 450), Rect("Joypad").sizeDelta);
        Assert.Equal(new Vector2(375, 375), Rect("ThrowButton").sizeDelta);
        Assert.Equal(new Vector3(400, 300), Rect("Joypad").position);
        Run("click LayoutSaveButton");
        Assert.False(Commands.Find("LayoutPanel").activeSelf);
        // Close puts back the time the panel found: the menu stays frozen by the tutorial behind it.
        Assert.Equal(0, Time.timeScale);
        // With the panel closed, dragging must no longer move the joypad.
        Run("touch Joypad 400 300", "move 600 600", "release");
        Assert.Equal(new Vector3(400, 300), Rect("Joypad").position);
        // Slow motion runs from normal time, the panel freezes time while open, and closing it
        // hands back a slowed scale instead of 1.
        Time.timeScale = 1;
        SlowMoManager.StartSlowMotion();
        Run("wait 0.1", "click LayoutButton", "wait 0.5");
        Assert.Equal(0, Time.timeScale);
        Run("click LayoutCloseButton");
        Assert.InRange(Time.timeScale, 0.2f, 0.99f);
        // A panel active before its Start hides there and lets time run again.
        var panel = UnityEngine.Object.Instantiate(Commands.Find("LayoutPanel"));
        panel.SetActive(true);
        // A single frame is enough for Start to run on the copy.
        Host.Frame();
        Assert.False(panel.activeSelf);
        Assert.InRange(Time.timeScale, 0.2f, 1);

        PlayerPrefs.Save();
        GameScene.Start();
        // Size and position survive the restart because they were saved.
        Assert.Equal(new Vector2(450, 450), Rect("Joypad").sizeDelta);
        Assert.Equal(new Vector3(400, 300), Rect("Joypad").position);
        // The defaults button restores size 300 and the (300, 200) spot seen at the start of the
        // drag.
        Run("click SettingsButton", "click LayoutButton", "click LayoutDefaultsButton");
        Assert.Equal(new Vector2(300, 300), Rect("Joypad").sizeDelta);
        Assert.Equal(new Vector3(300, 200), Rect("Joypad").position);
    }

    [Fact]
    public void SideButtonsMoveTheJoypadToTheEdge()
    {
        // The right side button anchors the container at the bottom-right corner (1920, 0). The
        // joypad at 1620 is 1920 − 300, a mirror of its 300 offset on the left.
        Run("click SettingsButton", "click RightSideButton");
        var container = Rect("JoypadContainer");
        Assert.Equal(new Vector2(1, 0), container.anchorMin);
        Assert.Equal(new Vector3(1920, 0), container.position);
        Assert.Equal(1620, Rect("Joypad").position.x);
        // Going left resets pivot and position to zero, which puts the joypad back at x 300.
        Run("click LeftSideButton");
        Assert.Equal(Vector2.zero, container.pivot);
        Assert.Equal(Vector3.zero, container.position);
        Assert.Equal(300, Rect("Joypad").position.x);
    }
}
