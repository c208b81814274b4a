using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh engine with saved data of its own.</summary>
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
}
