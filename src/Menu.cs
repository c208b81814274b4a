/*
 * Moves keyboard or gamepad selection through the ButtonControl entries below this object. On
 * Start it gathers those entries, applies the current language and highlights the first one. Each
 * frame, while activeControl is set, one axis press moves the current index up or down with
 * wrap-around, and Fire1 clicks the current entry. Entries can also make themselves current
 * through SetButtonAsCurrent. Every move first clears each entry's extra selection visuals through
 * Deselect, then calls ChooseButton on all entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    [HideInInspector]
    public bool activeControl = true;
    public bool horizontal = false;
    /// <summary>
    /// Replaced in Start by the ButtonControl components found on this object and its children, in
    /// hierarchy order.
    /// </summary>
    [SerializeField] ButtonControl[] buttons;
    [SerializeField] LocalizationControl[] words;
    [SerializeField] Image levelSelectTV;
    [SerializeField] GameObject noise;

    /// <summary>
    /// Index into buttons of the highlighted entry.
    /// </summary>
    int currentButton;

    /// <summary>
    /// Latches after one axis move, so holding the stick moves only one step; it clears when the
    /// axis returns to 0.
    /// </summary>
    bool clicked;

    void Start()
    {
        buttons = GetComponentsInChildren<ButtonControl>();
        CheckLocalization();
        InitMenu();
    }

    public void SetLevelData()
    {
        // The level index is the entry's position among the LevelSelector children, so hierarchy
        // order decides which level each entry starts.
        var bts = GetComponentsInChildren<LevelSelector>();
        for (int i = 0; i < bts.Length; i++)
        {
            bts[i].SetMyLevel(i);
            if(SaveSystem.instance!=null)bts[i].CheckLevelProgress(SaveSystem.instance.Level());
        }
    }

    public void CheckLocalization()
    {
        if (buttons.Length > 0)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i] != null && LocalizationSystem.instance != null) buttons[i].SetLocalizationLanguage(LocalizationSystem.instance.language);
            }
        }

        if (words.Length > 0)
        {
            for (int i = 0; i < words.Length; i++)
            {
                if (words[i] != null && LocalizationSystem.instance != null) words[i].SetLocalizationLanguage(LocalizationSystem.instance.language);
            }
        }

        SetButtonAsActiveOne();
    }

    void InitMenu()
    {
        currentButton = 0;

        SetButtonAsActiveOne();
    }

    void Update()
    {
        if(activeControl)SelectedControl();
    }


    void SelectedControl()
    {
        float axis = Input.GetAxisRaw("Vertical");
        // Negated so that pressing right counts as down and moves to the next entry.
        if (horizontal) axis = -Input.GetAxisRaw("Horizontal");

        if (!clicked)
        {
            if (axis > 0)
            {
                NextButton(true);
                clicked = true;
            }
            else if (axis < 0)
            {
                NextButton(false);
                clicked = true;
            }
        }
        else
        {
            if (axis == 0) clicked = false;
        }


        if (Input.GetButtonDown("Fire1"))
        {
            buttons[currentButton].OnClick();
        }
    }

    void NextButton(bool up)
    {
        if (up)
        {
            // Up goes to the previous index; from 0 with 4 entries it checks entry 3 and wraps
            // there, and it stays put if that entry is a locked level.
            int previous = currentButton > 0 ? currentButton - 1 : buttons.Length - 1;
            if (previous >= 0 && buttons[previous].GetComponent<LevelSelector>() != null && buttons[previous].GetComponent<LevelSelector>().closedLevel)
            {
                return;
            }
            currentButton--;
            if (currentButton < 0)
            {
                currentButton = buttons.Length - 1;
            }

           
        }
        else
        {
            // Only a next entry inside the array is tested, so from the last index the move wraps
            // to 0 without this check.
            if (currentButton + 1 < buttons.Length && buttons[currentButton + 1].GetComponent<LevelSelector>() != null && buttons[currentButton + 1].GetComponent<LevelSelector>().closedLevel)
            {
                return;
            }
            currentButton++;
            if (currentButton >= buttons.Length)
            {
                currentButton = 0;
            }
        }

        Deselect();
        SetButtonAsActiveOne();
    }

    /// <summary>
    /// Calls ChooseButton(false) on every other entry, so exactly one shows as chosen.
    /// </summary>
    void SetButtonAsActiveOne()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (i == currentButton)
            {
                buttons[i].ChooseButton(true);
            }
            else
            {
                buttons[i].ChooseButton(false);
            }
        }
    }

    void Deselect()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].Deselect();
        }
    }

    /// <summary>
    /// If bt is not in buttons, currentButton is unchanged and the previous entry is highlighted
    /// again.
    /// </summary>
    public void SetButtonAsCurrent(ButtonControl bt)
    {
        Deselect();
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i] == bt)
            {
                currentButton = i;
            }
        }

        SetButtonAsActiveOne();
    }

    /// <summary>
    /// Expects buttons to be non-empty.
    /// </summary>
    public ButtonControl ActiveButton()
    {
        return buttons[currentButton];
    }

    public void SetLevelSprite(Sprite sprite)
    {
        levelSelectTV.sprite = sprite;
    }
}
