using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the example does: a first start (no stored preferences), the
/// loading scene, then SWORDS_GAME on the main menu.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        GameScene.Start();
    }

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Assert.True(Commands.Run(command), command);
        }
    }

    /// <summary>What the commands print.</summary>
    protected static string Output(params string[] commands)
    {
        var console = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try
        {
            Run(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return text.ToString();
    }

    /// <summary>Start, close the tutorial: the story game is running.</summary>
    protected static void StartStoryGame()
    {
        Run("click StartButton", "wait 0.5", "click TutorialNextButton", "click TutorialBeginButton");
    }
}
