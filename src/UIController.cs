/*
 * A scene-wide singleton that switches the UI panels between start menu, level select, gameplay,
 * pause, win and lose states, and looks up inventory sprites by name. Awake stores the instance
 * for other scripts. Each switch method turns the relevant GameObjects on or off. Where a state
 * should not show them, it also closes the three interaction popups: press, progress and
 * component-required.
 */
using UnityEngine;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last UIController to run Awake overwrites it.
    /// </summary>
    public static UIController instance;

    /// <summary>
    /// A name-to-sprite pair edited in the Inspector and read by GetInventorySprite.
    /// </summary>
    [System.Serializable]
    public class SpriteInventoryArray
    {
        public string name;
        public Sprite sprite;
    }
    [SerializeField] SpriteInventoryArray[] spriteInventory;

    [Header("Main Menu")]
    public GameObject startMenu;
    public GameObject levelSelectorMenu;


    [Header("Gameplay Menu")] 
    public GameObject androidBackToGameButton;

    [Space(10)]

    [Header("Interactions")]
    public GameObject gameplayMenu;

    public ComponentRequiredWindow componentRequired;
    
    public WindowUI pressAction;
    public FillUpWindowUI progressAction;
    public GameObject freeCameraWindow;

    [Header("Lose Menu")]
    public GameObject loseMenu;

    [Header("Win Menu")]
    public GameObject winMenu;

    [Header("Interactions")]
    public GameObject inventoryContent;
    public GameObject firstHidden;

    [Header("Pause Menu")]
    public GameObject pauseMenu;

    [Header("Second Level Button")]
    public GameObject secondLevelButton;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Turning the window off also stops free camera mode when a CameraController exists; turning
    /// it on only shows the window.
    /// </summary>
    public void FreeCameraWindow(bool enable)
    {
        if (!enable && CameraController.instance != null)
        {
            CameraController.instance.StopFreeCamera();
        }
        freeCameraWindow.SetActive(enable);
    }

    public void ActivateGameplayMenu()
    {
        startMenu.SetActive(false);
        levelSelectorMenu.SetActive(false);
        gameplayMenu.SetActive(true);
    }
    /// <summary>
    /// Returns to the start menu; the level select panel is left in whatever state it was in.
    /// </summary>
    public void ActivateMainMenu()
    {
        startMenu.SetActive(true);
        pressAction.CloseWindow();
        componentRequired.CloseWindow();
        progressAction.CloseWindow();
        gameplayMenu.SetActive(false);
    }

    /// <summary>
    /// Activates the panel first, then has its Menu reread saved progress so the level locks match
    /// the latest save.
    /// </summary>
    public void ActivateLevelSelector()
    {
        levelSelectorMenu.SetActive(true);
        if (levelSelectorMenu.GetComponentInChildren<Menu>() != null)
        {
            levelSelectorMenu.GetComponentInChildren<Menu>().SetLevelData();
        }
        pressAction.CloseWindow();
        componentRequired.CloseWindow();
        progressAction.CloseWindow();
        gameplayMenu.SetActive(false);
    }

    public void LoseMenu(bool open)
    {
        loseMenu.SetActive(open);
        if (open)
        {
            componentRequired.CloseWindow();
            pressAction.CloseWindow();
            progressAction.CloseWindow();
        }
    }

    public void WinMenu(bool open)
    {
        winMenu.SetActive(open);
        if (open)
        {
            if (CoreController.instance != null)
            {
                // Hides the next-level button on the last level; when no CoreController exists,
                // the button keeps its previous state.
                if (CoreController.instance.currentLevel == CoreController.instance.maxLevel)
                {
                    secondLevelButton.SetActive(false);
                }
                else
                {
                    secondLevelButton.SetActive(true);
                }
            }
           
            componentRequired.CloseWindow();
            pressAction.CloseWindow();
            progressAction.CloseWindow();
        }
    }

    /// <summary>
    /// Linear search that returns the first entry with a matching name, or null when none matches.
    /// </summary>
    public Sprite GetInventorySprite(string name)
    {
        for (int i = 0; i < spriteInventory.Length; i++)
        {
            if (spriteInventory[i].name == name)
            {
                return spriteInventory[i].sprite;
            }
        }

        return null;
    }

    /// <summary>
    /// Also hides the Android back-to-game button and leaves free camera mode; ClosePauseMenu
    /// restores only the gameplay panel.
    /// </summary>
    public void OpenPauseMenu()
    {
        androidBackToGameButton.SetActive(false);
        pauseMenu.SetActive(true);
        gameplayMenu.SetActive(false);
        FreeCameraWindow(false);
    }

    public void ClosePauseMenu()
    {
        pauseMenu.SetActive(false);
        gameplayMenu.SetActive(true);
    }
}
