/*
 * A level entry in the level-select menu that locks itself, marks itself complete or opens itself
 * from saved progress. When selected, it shows its highlight and sends its preview sprite to the
 * parent Menu. Menu.SetLevelData assigns the level index and the last completed level. Locked
 * entries ignore clicks, Enter and StartLevel.
 */
using UnityEngine;
using UnityEngine.UI;
public class LevelSelector : ButtonControl
{
    [SerializeField] Sprite levelSprite;
    [SerializeField] GameObject closed;
    [SerializeField] GameObject complete;
    [SerializeField] GameObject completeElement;
    
    /// <summary>
    /// Set by Menu.SetLevelData from the entry's position among the LevelSelector children,
    /// starting at 0.
    /// </summary>
    int myLevel;
    public bool closedLevel;
    public GameObject selected;

    public void SetMyLevel(int lvl)
    {
        myLevel = lvl;
    }

    /// <summary>
    /// With myLevel 2, an argument of 1 locks the entry, 2 shows it open and complete without
    /// completeElement, and 3 shows it complete with completeElement.
    /// </summary>
    public void CheckLevelProgress(int lastCompletedLevel)
    {
        if (lastCompletedLevel < myLevel)
        {
            complete.SetActive(false);
            closed.SetActive(true);
            completeElement.SetActive(false);
            closedLevel = true;
        }
        else if(lastCompletedLevel > myLevel)
        {
            completeElement.SetActive(true);
            complete.SetActive(true);
            closed.SetActive(false);
            closedLevel = false;
        }
        else
        {
            closedLevel = false;
            complete.SetActive(true);
            closed.SetActive(false);
            completeElement.SetActive(false);
        }
    }

    public override void OnClick()
    {
        if (!closedLevel)
        {
            base.OnClick();
        }
    }

    protected override void SelectButton()
    {
        base.SelectButton();

        selected.SetActive(true);
        GetComponentInParent<Menu>().SetLevelSprite(levelSprite);
    }

    public override void Deselect()
    {
        selected.SetActive(false);
        base.Deselect();
    }

    public override void Enter()
    {
        if (!closedLevel) base.Enter();
    }

    public void StartLevel()
    {
        if (CoreController.instance != null && !closedLevel)
        {
            CoreController.instance.StartGame(myLevel);
        }
    }
}
