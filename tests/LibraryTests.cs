/*
 * Checks library helpers inside the running game: the material factory's per-shader cache, the
 * wheel's spin and its material's _MotionAmount under the arrow keys, JsonHelper round trips, and
 * the wave and combo texts. Two tests first enter the story game through StartStoryGame.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LibraryTests : GameTest
{
    [Fact]
    public void MaterialFactoryKeepsOneMaterialPerShader()
    {
        string bloom = Output("material Hidden/Post FX/Bloom");
        Assert.StartsWith("material PostFX - Bloom #", bloom);
        // A second request for the same shader prints the identical line, so the factory hands
        // back its kept material instead of making another.
        Assert.Equal(bloom, Output("material Hidden/Post FX/Bloom"));
        Assert.False(Commands.Run("material Hidden/Post FX/Nothing"));
        Run("material dispose");
        // Dispose empties the kept materials, so the same request afterwards prints a different
        // line.
        Assert.NotEqual(bloom, Output("material Hidden/Post FX/Bloom"));
    }

    [Fact]
    public void WheelSpinsWithTheArrowKeys()
    {
        StartStoryGame();
        var wheel = Commands.Find("Wheel");
        var material = wheel.GetComponent<SpriteRenderer>().material;
        Run("key UpArrow 2");
        float spin = wheel.GetComponent<Rigidbody>().angularVelocity.x;
        Assert.True(spin < -3);
        // _MotionAmount follows the spin at minus one hundredth, checked to three decimals: a spin
        // of -4 gives 0.04.
        Assert.Equal(-spin / 100, material.GetFloat("_MotionAmount"), 3);
        wheel.GetComponent<Rigidbody>().angularVelocity = new Vector3(110, 0, 0);
        Run("key DownArrow 1");
        Assert.InRange(wheel.GetComponent<Rigidbody>().angularVelocity.x, 99, 100);
        // After the spin is set to 110 and the down arrow is held, the value is -0.25, not -spin /
        // 100.
        Assert.Equal(-0.25f, material.GetFloat("_MotionAmount"));
    }

    [Fact]
    public void JsonHelperWrapsArraysInItems()
    {
        var points = new[] { new Vector2(1, 2), new Vector2(-3, 0.5f) };
        Assert.Equal(points, JsonHelper.FromJson<Vector2>(JsonHelper.ToJson(points)));
        Assert.Equal(points, JsonHelper.FromJson<Vector2>(JsonHelper.ToJson(points, true)));
        Assert.Contains("\n", JsonHelper.ToJson(points, true));
        Assert.Null(JsonHelper.FromJson<Vector2>("{\"Other\":[]}"));
    }

    [Fact]
    public void WaveAndComboTextsComeFromTheData()
    {
        StartStoryGame();
        Assert.Equal("Wave 1", Commands.Find("WaveText").GetComponent<Text>().text);
        GameScene.Combo.AddCombo();
        GameScene.Combo.AddCombo();
        Assert.Equal("Combo!", Commands.Find("ComboText").GetComponent<Text>().text);
    }
}
