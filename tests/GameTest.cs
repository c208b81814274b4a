using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh engine with saved data of its own, and plays the example's scenes
/// behind the licence check, as a try may.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid()}.json");

    protected GameTest()
    {
        Engine.Reset();
        PlayerPrefs.FilePath = prefs;
    }

    public void Dispose()
    {
        Engine.Reset();
        File.Delete(prefs);
    }

    /// <summary>Builds the menu scene, as the game starts.</summary>
    protected void StartGame()
    {
        Scenes.Register();
        Engine.LoadScene(0);
    }

    /// <summary>Types the lines into the running game; returns the screen line first shown, then the one
    /// shown after each line.</summary>
    protected string[] Play(params string[] lines)
    {
        var output = new StringWriter();
        Program.Play(new StringReader(string.Join("\n", lines)), output);
        return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>Steps frames until the condition holds (at most a minute of game time).</summary>
    protected static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 3000 && !condition(); i++) Engine.Step();
        Assert.True(condition());
    }

    /// <summary>The screen after the lines.</summary>
    protected string Screen(params string[] lines) => Play(lines).Last();

    /// <summary>From the start menu into level 1 (saved progress opens the later levels).</summary>
    protected string StartLevel(int level = 1)
    {
        StartGame();
        return Screen("press Fire1", "wait 0.1", $"click Level {level}", "wait 0.5");
    }
}
