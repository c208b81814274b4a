/*
 * Picks up a world object into the inventory. On activation it plays its sound, swaps two linked
 * objects' active states, clears the player's current interaction if that interaction is this
 * element, and adds itself to the inventory count times. It then hides its first child, disables
 * its box collider and, when flagged, calls ChangeLogicByList.
 */
using UnityEngine;

public class InventoryElement : InteractionElement
{
    public string objName;

    public Sprite ui_Sprite;

    /// <summary>
    /// Number of inventory additions per pickup; zero or less adds nothing, since the loop never
    /// runs.
    /// </summary>
    public int count = 1;

    public bool changeLogicByList;

    [SerializeField]
    private GameObject activate;

    [SerializeField]
    private GameObject dectivate;

    private bool done;

    public override void ActivateElement()
    {
        if (source != null && source.clip != null)
        {
            source.Play();
        }
        if (activate != null)
        {
            activate.SetActive(true);
        }
        if (dectivate != null)
        {
            dectivate.SetActive(false);
        }
        // Prompt windows close only when the player is targeting this element, so another
        // element's open prompts are left alone.
        if (PlayerInteraction.instance.GetInteractionElement() == this)
        {
            UIController.instance.pressAction.CloseWindow();
            UIController.instance.componentRequired.CloseWindow();
            PlayerInteraction.instance.SetInteractionElement(null);
        }
        PlayerMovement.instance.InteractionAnimations("Paw");
        for (int i = 0; i < count; i++)
        {
            InventorySystem.instance.AddElementToInventory(this);
        }
        // Only the first child is hidden; any further children stay visible.
        if (transform.childCount > 0)
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }
        if (GetComponent<BoxCollider>() != null)
        {
            GetComponent<BoxCollider>().enabled = false;
        }
        if (changeLogicByList)
        {
            ChangeLogicByList();
        }
    }
}
