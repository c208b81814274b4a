/*
 * Checks that progress and both volumes written through one SaveSystem survive Engine.Reset and
 * are read back by a fresh SaveSystem from "GameData" in PlayerPrefs.
 */
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void Job7_LevelAndVolumesComeBackInAFreshSaveSystem()
    {
        var save = new GameObject("Save").AddComponent<SaveSystem>();
        save.SetNewLevel(2);
        save.SetVolumeAll(40);
        save.SetVolumeMusic(70);

        Engine.Reset();
        var again = new GameObject("Save").AddComponent<SaveSystem>();

        Assert.Equal(2, again.Level());
        Assert.Equal(40, again.VolumeAll());
        Assert.Equal(70, again.Music());
        Assert.Contains("\"levelProgress\":2", PlayerPrefs.GetString("GameData"));
    }
}
