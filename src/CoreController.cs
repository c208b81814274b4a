/*
 * Runs the game flow: pausing, level progress, and moving between menus and additively loaded
 * level scenes. Each frame PauseControl reads the Cancel button or a queued request. Menu actions
 * clear the inventory, close UI windows and start coroutines. Those coroutines unload the current
 * level scene, then reload it, load the next level or show a menu. Level index n lives at build
 * index n + 1. Progress is read once from SaveSystem at Start and written back on completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class CoreController : MonoBehaviour
{
    /// <summary>
    /// Singleton assigned in Awake; other components reach the controller through it, and with
    /// several instances the last Awake wins.
    /// </summary>
    public static CoreController instance;
    public int maxLevel = 15;
    /// <summary>
    /// Pause requests are honoured only while this is true. InitializeLevel turns it on when a
    /// level finishes loading, and it is turned off on completion or when leaving the pause menu.
    /// </summary>
    public bool pauseAvalable;
    public bool gameOnPause;
    /// <summary>
    /// Highest unlocked level as cached from SaveSystem; LevelComplete compares it with
    /// currentLevel.
    /// </summary>
    int savedLevel;
    public int currentLevel;
    /// <summary>
    /// Handle of the additively loaded level scene; every unload coroutine targets it.
    /// </summary>
    Scene loadedScene;
    /// <summary>
    /// Set by StartGame and cleared at the end of InitializeLevel, so StartGame calls during a load
    /// are ignored.
    /// </summary>
    bool levelLoading;

    [Header("Sound")]
    public AudioSource menuMusic;
    public AudioClip newLevel, pause;
    AudioSource source;
    /// <summary>
    /// One-frame request flag set by Pause, consumed and cleared by the next PauseControl.
    /// </summary>
    public bool pauseRequired;
    void Awake()
    {
        source = GetComponent<AudioSource>();
        instance = this;
    }
    void Start()
    {
        GetCurrentLevelFromSaveSystem();
    }
    void Update()
    {
        PauseControl();
    }
    void PauseControl()
    {
        // Cancel or a queued request toggles pause, but only while pausing is available.
        if (pauseAvalable == true && (Input.GetButtonDown("Cancel") || pauseRequired))
        {
            if (gameOnPause == false)
            {
                SetAndOpenPause();
            }
            else
            {
                // Resuming hides and locks the cursor again and reapplies the stored volume levels
                // before restoring normal time.
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                VolumeSystem.instance.SetVolumeAllValue();
                VolumeSystem.instance.SetMusicValue();
                UIController.instance.ClosePauseMenu();
                Time.timeScale = 1f;
                gameOnPause = false;
            }
        }
        // Cleared every frame whether used or not, so a request made while pause is unavailable is
        // lost rather than kept for later.
        pauseRequired = false;
    }
    public void Pause()
    {
        // Toggling means two calls before the next Update cancel each other out.
        pauseRequired = !pauseRequired;
    }
    public void SetAndOpenPause()
    {
        UIController.instance.OpenPauseMenu();
        // Time runs at one thousandth of normal speed rather than zero, so time-scaled motion
        // crawls instead of freezing.
        Time.timeScale = 0.001f;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        VolumeSystem.instance.AudioOnPause();
        gameOnPause = true;
    }
    void LeavePauseMenu()
    {
        UIController.instance.ClosePauseMenu();
        Time.timeScale = 1f;
        gameOnPause = false;
        // Also disables pausing; only InitializeLevel turns it back on, so Cancel does nothing in
        // menus.
        pauseAvalable = false;
    }
    void GetCurrentLevelFromSaveSystem()
    {
        savedLevel = SaveSystem.instance.Level();
    }
    public void LevelComplete()
    {
        pauseAvalable = false;
        // Only finishing the highest unlocked level advances progress, and replaying an earlier
        // level saves nothing. Example: saved 3 and current 3 gives saved 4; at maxLevel 15 the
        // value stays 15 but is still saved.
        if (currentLevel == savedLevel)
        {
            if (SteamAchivements.instance != null)
            {
                SteamAchivements.instance.GivePlayerLevelCompleteAchievement(currentLevel);
            }
            if (savedLevel < maxLevel)
            {
                savedLevel++;
            }
            SaveSystem.instance.SetNewLevel(savedLevel);
        }
    }
    public void StartGame(int level)
    {
        if (!levelLoading)
        {
            if (menuMusic != null) menuMusic.Stop();
            PlaySound(newLevel);
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            currentLevel = level;
            // The coroutine runs up to its first yield before this line, and it always yields
            // first, so the flag is set before any loading begins.
            StartCoroutine(InitializeLevel());
            levelLoading = true;
        }
    }
    public void NewGame()
    {
        // Starting a new game only opens the level selector, exactly as LevelMenu does.
        LevelMenu();
    }
    public void LevelMenu()
    {
        InventorySystem.instance.ClearInventory();
        UIController.instance.ActivateLevelSelector();
        CloseStuff();
    }
    public void StartMenu()
    {
        InventorySystem.instance.ClearInventory();
        CloseStuff();
    }
    public void RestartGame()
    {
        // Restores normal time and disables pause before the unload; InitializeLevel re-enables
        // pause once the level is reloaded.
        LeavePauseMenu();
        InventorySystem.instance.ClearInventory();
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        StartCoroutine(RestartLevel());
        CloseStuff();
    }
    public void BackToLevelSelector()
    {
        LeavePauseMenu();
        InventorySystem.instance.ClearInventory();
        StartCoroutine(UnloadLevelToLevelSelector());
        CloseStuff();
        // Menu music resumes at once, before the unload coroutine has finished.
        if (menuMusic != null) menuMusic.Play();
    }
    public void BackToMainScreen()
    {
        LeavePauseMenu();
        InventorySystem.instance.ClearInventory();
        StartCoroutine(UnloadLevel());
        CloseStuff();
    }
    public void LoadNextLevel()
    {
        InventorySystem.instance.ClearInventory();
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        StartCoroutine(ToNextLevel());
        CloseStuff();
    }
    /// <summary>
    /// Hides the gameplay prompts and the win, lose and free-camera panels so no overlay survives a
    /// scene change.
    /// </summary>
    void CloseStuff()
    {
        UIController.instance.pressAction.CloseWindow();
        UIController.instance.progressAction.CloseWindow();
        UIController.instance.componentRequired.CloseWindow();
        UIController.instance.FreeCameraWindow(false);
        UIController.instance.LoseMenu(false);
        UIController.instance.WinMenu(false);
    }
    /// <summary>
    /// Always returns true, so the wait loop in InitializeLevel exits after a single fixed step.
    /// </summary>
    bool UITransition(bool hide)
    {
        return true;
    }
    void PlaySound(AudioClip clip)
    {
        // A null clip is ignored and leaves the source untouched.
        if(clip!=null)
        {
            source.clip = clip;
            source.Play();
        }
    }
    IEnumerator InitializeLevel()
    {
        // Waits at least one fixed step, repeating while UITransition reports false.
        do
        {
            yield return new WaitForFixedUpdate();
        } while (UITransition(true) == false);
        UIController.instance.startMenu.SetActive(false);
        UIController.instance.levelSelectorMenu.SetActive(false);
        // Level n loads build index n + 1; for example, currentLevel 0 loads build index 1. The
        // additive mode keeps this controller's scene loaded.
        AsyncOperation load = SceneManager.LoadSceneAsync(currentLevel + 1, LoadSceneMode.Additive);
        // The handle is taken immediately, while the scene is still loading, and kept for the
        // unload coroutines.
        loadedScene = SceneManager.GetSceneByBuildIndex(currentLevel + 1);
        while (load.isDone == false)
        {
            yield return new WaitForFixedUpdate();
        }
        // Once the level's sources exist, VolumeSystem collects them and applies the stored
        // volumes; only then is pausing enabled.
        VolumeSystem.instance.CreateAndSetAudio();
        UIController.instance.ActivateGameplayMenu();
        levelLoading = false;
        pauseAvalable = true;
    }
    IEnumerator UnloadLevel()
    {
        AsyncOperation load = SceneManager.UnloadSceneAsync(loadedScene);
        // Polls once per fixed step until the unload operation reports done.
        while (load == null || load.isDone == false)
        {
            yield return new WaitForFixedUpdate();
        }
        if (menuMusic != null) menuMusic.Play();
        UIController.instance.ActivateMainMenu();
        // Rescans audio sources so the ones now present get the current volumes.
        if (VolumeSystem.instance != null) VolumeSystem.instance.CreateAndSetAudio();
    }
    IEnumerator RestartLevel()
    {
        AsyncOperation load = SceneManager.UnloadSceneAsync(loadedScene);
        while (load == null || load.isDone == false)
        {
            yield return new WaitForFixedUpdate();
        }
        // Reloads the same currentLevel as a fresh copy of its scene.
        StartCoroutine(InitializeLevel());
    }
    IEnumerator UnloadLevelToLevelSelector()
    {
        AsyncOperation load = SceneManager.UnloadSceneAsync(loadedScene);
        while (load == null || load.isDone == false)
        {
            yield return new WaitForFixedUpdate();
        }
        UIController.instance.ActivateLevelSelector();
    }
    IEnumerator ToNextLevel()
    {
        AsyncOperation load = SceneManager.UnloadSceneAsync(loadedScene);
        while (load == null || load.isDone == false)
        {
            yield return new WaitForFixedUpdate();
        }
        // At maxLevel the index stays put and that level is reloaded. For example, currentLevel 15
        // with maxLevel 15 reloads build index 16.
        if (currentLevel < maxLevel)
        {
            currentLevel++;
        }
        StartCoroutine(InitializeLevel());
    }
    public void Exit()
    {
        Application.Quit();
    }
}
