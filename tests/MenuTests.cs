/*
 * Drives the menus with scripted input steps and checks the text each screen returns, along with
 * objects read back by name through Engine.Get and the "GameData" entry in PlayerPrefs. Each test
 * starts the game or a level, then feeds presses, holds, waits and clicks. When a menu is up, the
 * screen text begins "menu=Name>Selected". Save has to run before StartGame so the game starts
 * from that progress and those volumes.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// First throws InvalidOperationException when no menu has the name, so a renamed menu fails
    /// the test at this lookup.
    /// </summary>
    static Menu MenuNamed(string name) => Scenes.Menus.First(m => m.name == name);
    static ButtonControl ButtonNamed(string menu, string name) => MenuNamed(menu).GetComponentsInChildren<ButtonControl>().First(b => b.name == name);

    /// <summary>The selected button of the level selector after each press.</summary>
    string[] Moves(params string[] presses) =>
        presses.Select(p => Screen(p, "wait 0.02").Split('>')[1].Split(" Level 1=")[0]).ToArray();

    /// <summary>
    /// The doubled braces of the interpolated string give literal braces. Save(0, volume: 40)
    /// stores {"levelProgress":0,"volumeAll":40,"music":100}, the same JSON shape the assertions
    /// below search for.
    /// </summary>
    void Save(int level, int volume = 100) =>
        PlayerPrefs.SetString("GameData", $"{{\"levelProgress\":{level},\"volumeAll\":{volume},\"music\":100}}");

    [Fact]
    public void Job1_VerticalMovesOncePerPressWrappingRoundAndFire1ClicksTheSelection()
    {
        StartGame();
        // screens[0] is the screen before any input, and screens[k] follows the k-th step. So
        // screens[6] is read after the 0.1 s hold: the selection moved once, not on every frame.
        // Vertical 1 moves up, so from New Game it wraps round to Exit.
        string[] screens = Play("press Vertical 1", "press Vertical -1", "press Vertical -1", "press Vertical -1",
            "hold Vertical -1", "wait 0.1", "release Vertical", "wait 0.02", "press Vertical 1", "press Fire1",
            "press Horizontal 1", "press Horizontal 1", "press Fire1");
        Assert.StartsWith("menu=StartMenu>Exit", screens[1]);        // up from the first wraps to the last
        Assert.StartsWith("menu=StartMenu>New Game", screens[2]);    // down from the last wraps to the first
        Assert.StartsWith("menu=StartMenu>Language", screens[3]);    // presses typed in a row each count
        Assert.StartsWith("menu=StartMenu>Settings", screens[4]);
        Assert.StartsWith("menu=StartMenu>Exit", screens[6]);        // held down: one step
        Assert.StartsWith("menu=StartMenu>Settings", screens[9]);
        Assert.StartsWith("menu=SettingsMenu", screens[10]);         // Fire1 clicked Settings
        Assert.StartsWith("menu=SettingsMenu>Music", screens[11]);   // -Horizontal in a horizontal menu
        Assert.StartsWith("menu=SettingsMenu>Back", screens[12]);
        Assert.StartsWith("menu=StartMenu", screens[13]);            // Fire1 clicked Back
    }

    [Fact]
    public void Job2_SystemLanguageThenTheLanguageButtonSwitchesLanguageAndGraphics()
    {
        // The culture is changed only around StartGame, so the game reads Russian at start-up. The
        // finally puts the old culture back even if start-up throws, so later tests keep it.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
        try { StartGame(); }
        finally { CultureInfo.CurrentUICulture = culture; }
        ButtonControl newGame = ButtonNamed("StartMenu", "New Game");
        // The cast assumes the menu's "words" member holds a LocalizationControl array. Its first
        // element is the title checked below.
        var title = (LocalizationControl[])Engine.Get(MenuNamed("LevelSelectorMenu"), "words");
        Assert.EndsWith("lang=ru", Screen());
        Assert.True(newGame.ruMenu.activeSelf);

        // One step down from New Game selects Language, as in the first test, and Fire1 clicks it
        // to switch from ru to en.
        Assert.EndsWith("lang=en", Screen("press Vertical -1", "wait 0.02", "press Fire1"));
        Assert.True(newGame.enMenu.activeSelf);
        Assert.False(newGame.ruMenu.activeSelf);
        Assert.True(title[0].en.enabled);   // a hidden menu's title too
        Assert.False(title[0].ru.enabled);
    }

    [Fact]
    public void Job3_LevelSelectorShowsProgressAndTheEnteredLevelsPictureOnTheTV()
    {
        StartGame();
        // Fire1 on New Game, which is selected at start, opens the level selector. With no save,
        // only the first level is open.
        Assert.StartsWith("menu=LevelSelectorMenu>Level 1 Level 1=open Level 2=closed", Screen("press Fire1"));
        Screen("wait 0.1", "click Level 1");
        // sprite?.name gives null when no sprite is set, so the assertion fails instead of
        // throwing.
        Assert.Equal("Level1", ((Image)Engine.Get(MenuNamed("LevelSelectorMenu"), "levelSelectTV")).sprite?.name);

        Screen("wait 0.5");
        // Win is called directly instead of playing the level through. The 2.5 s wait lets the win
        // menu appear before Level Selector is clicked.
        Player.instance.Win();
        Assert.Contains("Level 1=complete Level 2=open", Screen("wait 2.5", "click Level Selector", "wait 0.1"));
    }

    [Fact]
    public void Job4_AnOpenLevelLoadsBesideTheMenuWithGameplayUIVolumesAndPause()
    {
        // With progress 0 only the first level is open. The stored volume 40 should come back as
        // 0.4 on the level's audio sources.
        Save(0, volume: 40);
        StartGame();
        Assert.StartsWith("menu=LevelSelectorMenu", Screen("press Fire1", "wait 0.1", "click Level 2", "wait 0.5"));
        // Clicking the closed Level 2 leaves the selector up, and build index 2 is never loaded.
        Assert.False(SceneManager.GetSceneByBuildIndex(2).isLoaded);   // closed

        string screen = Screen("click Level 1", "wait 0.5");
        Assert.StartsWith("level=0 cat=Hall", screen);
        Assert.DoesNotContain("menu=", screen);
        // Build index 0 holds the menus and index 1 the first level. Both stay loaded, so the
        // level runs beside the menu scene.
        Assert.True(SceneManager.GetSceneByBuildIndex(0).isLoaded && SceneManager.GetSceneByBuildIndex(1).isLoaded);
        Assert.True(UIController.instance.gameplayMenu.activeSelf);
        // 40 out of 100 is read as 0.4, compared to three decimal places.
        Assert.Equal(0.4f, GameObject.Find("Vase").GetComponent<AudioSource>().volume, 3);
        Assert.True(CoreController.instance.pauseAvalable);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Job5_PauseResumeAndEveryWayOut()
    {
        StartLevel();
        AudioSource sound = CoreController.instance.GetComponent<AudioSource>();
        Assert.True(sound.isPlaying);
        Assert.Contains("menu=PauseMenu", Screen("press Cancel"));
        Assert.EndsWith("paused lang=en", Screen());
        // Pausing sets the time scale to 0.001, not to zero.
        Assert.Equal(0.001f, Time.timeScale);
        Assert.False(sound.isPlaying);
        Assert.True(Cursor.visible);

        string screen = Screen("press Cancel");
        Assert.DoesNotContain("paused", screen);
        Assert.DoesNotContain("menu=", screen);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Cursor.visible);

        Assert.Contains("paused", Screen("click Pause"));
        Assert.DoesNotContain("paused", Screen("click Resume"));

        // The timer starts at 01:59, so after 3 s of play it shows 01:56.
        Assert.Contains("timer=01:56", Screen("wait 3"));
        // Restart brings the timer back to its starting 01:59.
        Assert.Contains("timer=01:59", Screen("press Cancel", "click Restart", "wait 0.5"));
        Assert.StartsWith("menu=LevelSelectorMenu", Screen("press Cancel", "click Level Selector", "wait 0.1"));
        // Going back to the selector unloads the level scene. Main Screen does the same below.
        Assert.False(SceneManager.GetSceneByBuildIndex(1).isLoaded);
        Assert.StartsWith("menu=StartMenu", Screen("click Level 1", "wait 0.5", "press Cancel", "click Main Screen", "wait 0.1"));
        Assert.False(SceneManager.GetSceneByBuildIndex(1).isLoaded);

        Screen("press Fire1", "wait 0.1", "click Level 1", "wait 0.5");
        Player.instance.Win();
        // Next Level after the first level shows level=1, which is build index 2, and the first
        // level's scene is unloaded.
        Assert.StartsWith("level=1", Screen("wait 2.5", "click Next Level", "wait 0.5"));
        Assert.True(SceneManager.GetSceneByBuildIndex(2).isLoaded && !SceneManager.GetSceneByBuildIndex(1).isLoaded);

        Screen("press Cancel", "click Main Screen", "wait 0.1", "click Exit");
        Assert.True(Application.quitRequested);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void Job6_SlidersStepWithTheArrowsApplyAndAreSaved()
    {
        StartGame();
        // One press moves a slider by 0.05, as the single press below shows (1.00 to 0.95).
        // Holding for 0.5 s therefore gave three steps here, from 1.00 to 0.85, saved as the
        // integer 85.
        Assert.Contains("Volume=0.85 Music=1.00", Screen("click Settings", "hold Vertical -1", "wait 0.5", "release Vertical"));
        Assert.Equal(0.85f, CoreController.instance.GetComponent<AudioSource>().volume, 3);
        Assert.Contains("\"volumeAll\":85,", PlayerPrefs.GetString("GameData"));

        // Horizontal 1 moves the selection to the Music slider. Only the menu music changes after
        // this; the master volume stays at 0.85.
        Assert.Contains("Volume=0.85 Music=0.95", Screen("wait 0.02", "press Horizontal 1", "press Vertical -1"));
        Assert.Equal(0.95f, GameObject.Find("MenuMusic").GetComponent<AudioSource>().volume, 3);
        Assert.Equal(0.85f, CoreController.instance.GetComponent<AudioSource>().volume, 3);
        Assert.Contains("\"music\":95", PlayerPrefs.GetString("GameData"));
    }

    [Fact]
    public void Job8_LicenceCheckQuitsAtOnceAndSteamGrantsNoAchievement()
    {
        // Registering the scenes with the licence check on, then loading scene 0, starts the game
        // so that it quits during its first frame.
        Scenes.Register(licenceCheck: true);
        Engine.LoadScene(0);
        Assert.Single(Play("press Fire1", "wait 1"));   // only the first screen: the game quit in its first frame
        Assert.True(Application.quitRequested);

        // Engine.Reset clears the quit state before a normal level is started.
        Engine.Reset();
        StartLevel();
        CoreController.instance.LevelComplete();
        var achievements = (SteamAchivements.LevelCompleteAchievements[])Engine.Get(SteamAchivements.instance, "levelCompleteAchievements");
        Assert.False(achievements[0].complete);
        // Completing the level still saves progress 1, even though the first level-complete
        // achievement stays incomplete.
        Assert.Equal(1, SaveSystem.instance.Level());
    }

    [Fact]
    public void Job9_CapsLockTogglesImmortalityAndTabDeletesTheSaveAndQuits()
    {
        StartLevel();
        // Each CapsLock press toggles immortal, so two presses bring it back to false.
        Screen("press CapsLock");
        Assert.True(Player.instance.immortal);
        Screen("press CapsLock");
        Assert.False(Player.instance.immortal);

        Assert.True(PlayerPrefs.HasKey("GameData"));
        // Tab removes the whole "GameData" key and requests quit in the same step.
        Screen("press Tab");
        Assert.False(PlayerPrefs.HasKey("GameData"));
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void Rule_TheMenuNeverLandsOnAClosedLevelAndWrapsRoundOtherwise()
    {
        StartGame();
        Screen("press Fire1", "wait 0.1");
        // Moves returns the selected button after each press. The buttons run Level 1, Level 2,
        // Back. Pressing +1 on Level 1 would reach the closed Level 2, so the selection stays put.
        Assert.Equal(new[] { "Level 1" }, Moves("press Horizontal 1"));   // Level 2 closed: never landed on
        Assert.True(GameObject.Find("Level 1").GetComponent<LevelSelector>().selected.activeSelf);   // still marked
        // From Level 1, -1 wraps to Back. A second -1 would land on the closed Level 2, so it
        // stays on Back. Then +1 wraps forward to Level 1.
        Assert.Equal(new[] { "Back", "Back", "Level 1" }, Moves("press Horizontal -1", "press Horizontal -1", "press Horizontal 1"));

        // Setting progress straight in the save system opens Level 2 without playing.
        SaveSystem.instance.SetNewLevel(1);
        Screen("click Back", "click New Game", "wait 0.1");             // Back is selected; Level 2 now open
        // With Level 2 open, -1 from Back lands on it, then on Level 1, and +1 returns to Level 2.
        Assert.Equal(new[] { "Level 2", "Level 1", "Level 2" },
            Moves("press Horizontal -1", "press Horizontal -1", "press Horizontal 1"));
    }

    [Fact]
    public void Rule_ProgressGrowsOnlyOnTheNewestLevelAndStopsAtMaxLevel()
    {
        // Progress 1 with the second level playing: it is the newest open level, but it is also
        // the last one.
        Save(1);
        StartLevel(2);
        CoreController.instance.LevelComplete();   // the newest, but the last: stays at maxLevel
        Assert.Contains("\"levelProgress\":1,", PlayerPrefs.GetString("GameData"));

        // maxLevel is raised so the cap no longer applies. Completing the older Level 1 must still
        // leave progress at 1.
        CoreController.instance.maxLevel = 5;
        CoreController.instance.BackToLevelSelector();
        Screen("wait 0.1", "click Level 1", "wait 0.5");
        CoreController.instance.LevelComplete();   // an older level: nothing new
        Assert.Contains("\"levelProgress\":1,", PlayerPrefs.GetString("GameData"));
    }

    [Fact]
    public void Rule_VolumeStaysWithin0To100()
    {
        StartGame();
        // One press up at 1.00 keeps Volume at 1.00.
        Assert.Contains("Volume=1.00", Screen("click Settings", "wait 0.02", "press Vertical 1"));
        // Holding down for 5 s on Music drives it to 0.00, where it stays. The saved integers then
        // read 100 and 0.
        Assert.Contains("Music=0.00", Screen("press Horizontal 1", "hold Vertical -1", "wait 5", "release Vertical"));
        Assert.Contains("\"volumeAll\":100,\"music\":0", PlayerPrefs.GetString("GameData"));
    }
}
