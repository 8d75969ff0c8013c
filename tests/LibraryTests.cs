using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class LibraryTests : GameTest
{
    [Fact]
    public void MaterialFactoryKeepsOneMaterialPerShader()
    {
        var factory = new MaterialFactory();
        var bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.Equal("PostFX - Bloom", bloom.name);
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Nothing"));
        factory.Dispose();
        Host.Frame();
        Assert.True(bloom == null);
        Assert.True(factory.Get("Hidden/Post FX/Bloom") != null);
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
        Assert.Equal(-spin / 100, material.GetFloat("_MotionAmount"), 3);
        wheel.GetComponent<Rigidbody>().angularVelocity = new Vector3(110, 0, 0);
        Run("key DownArrow 1");
        Assert.InRange(wheel.GetComponent<Rigidbody>().angularVelocity.x, 99, 100);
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
