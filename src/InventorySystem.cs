/*
 * Keeps the player's collected items in a list and, beside it, a list of UI entries spawned from a
 * prefab; AddElementToInventory appends to both lists. Each frame the "Inventory" button toggles
 * an open state. While open, the player is stopped, horizontal presses move a selection index, and
 * the selected entry is drawn at 1.5x scale. CheckInventoryAction compares an action's required
 * name with the selected item's objName; on a match the item and its UI entry are destroyed and
 * the inventory closes. Adding an item hides UIController's firstHidden object, and ClearInventory
 * and InventoryEmptyness show it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventorySystem : MonoBehaviour {

    /// <summary>
    /// Set in Awake to whichever instance woke last; other scripts reach the inventory through it.
    /// </summary>
    public static InventorySystem instance;

    /// <summary>
    /// Collected elements, appended in step with inventory_ui by AddElementToInventory.
    /// </summary>
    [SerializeField] List<InventoryElement> inventory;

    [Header("Inventory UI")]
    public List<UI_InventoryElement> inventory_ui;
    /// <summary>
    /// Index into inventory_ui of the highlighted entry, reset to 0 on each open and held within
    /// 0..Count-1 by the arrow handling.
    /// </summary>
    int selectedElement;
    [SerializeField] UI_InventoryElement ui_inventory_Prefab;

    private bool openened;

    void Awake() {
        instance = this;
    }

    void Update()
    {
        // Open/close runs first, so the frame that opens the inventory already handles navigation
        // and draws the highlight.
        ControlOfInventoryOpenClose();
        ControlOfInventoryCommands();
    }

    void ControlOfInventoryOpenClose() {
        if (!openened)
        {
            if(Input.GetButtonDown("Inventory")){
                OpenInventory();
            }
        }
        else if (Input.GetButtonDown("Inventory"))
        {
            CloseInventory();
        }
    }

    public void ClearInventory() { //Inventory Reseting
        // Destroys each non-null UI entry's game object except one equal to firstHidden, then
        // empties both lists after the loop so indices stay valid while iterating.
        for (int i = 0; i < inventory_ui.Count; i++) {
            if(UIController.instance != null && inventory_ui[i] == UIController.instance.firstHidden) {
                Debug.Log("asdsa");
            }
            else {
                if (inventory_ui[i] != null) {
                    Destroy(inventory_ui[i].gameObject);
                }
            }
            
        }

        inventory_ui.Clear();
        inventory.Clear();

        if(UIController.instance != null) {
            UIController.instance.firstHidden.SetActive(true);
        }
    }

    void OpenInventory() {
        // With no UI entries, opening does nothing: openened stays false and the player keeps
        // moving.
        if (inventory_ui.Count > 0)
        {
            PlayerMovement.instance.MakePlayerStop(true);
            selectedElement = 0;
            openened = true;
        }
    }

    void CloseInventory() {
        PlayerMovement.instance.MakePlayerStop(false); //включить передвижение
        // Resets every entry to scale 1 so no highlight remains after closing.
        MakeSelectedNormal();
        openened = false;
    }

    void ControlOfInventoryCommands() {
        if (openened)
        {
            if(inventory_ui.Count > 0) {
                //двигаться
                if (Input.GetButtonDown("Horizontal") && Input.GetAxisRaw("Horizontal") > 0)
                {
                    // Selection stops at the ends; with 3 entries a right press at index 2 leaves
                    // it at 2, and a left press at 0 leaves it at 0.
                    if (selectedElement < inventory_ui.Count - 1)
                    {
                        selectedElement++;
                    }
                }
                else if (Input.GetButtonDown("Horizontal") && Input.GetAxisRaw("Horizontal") < 0)
                {
                    if (selectedElement > 0)
                    {
                        selectedElement--;
                    }
                }

                // Reapplied every frame while open, so the scales always follow the current
                // selectedElement.
                MakeSelectedBigger();
            }
        }
    }

    void MakeSelectedBigger() {
        for (int i = 0; i < inventory_ui.Count; i++) {
            if(i == selectedElement) {
                inventory_ui[i].MySprite().gameObject.transform.localScale = Vector3.one * 1.5f;
            }
            else { 
                inventory_ui[i].MySprite().gameObject.transform.localScale = Vector3.one; 
            }
        }
    }

    void MakeSelectedNormal() {
        for (int i = 0; i < inventory_ui.Count; i++) {
                inventory_ui[i].MySprite().gameObject.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// New UI entries go under UIController's inventoryContent when a UIController exists,
    /// otherwise at the scene root; LevelEditor, when present, is told the item's objName.
    /// </summary>
    public void AddElementToInventory(InventoryElement element) {
        inventory.Add(element);

        Transform parent = null;
        if(UIController.instance != null) {
            parent = UIController.instance.inventoryContent.transform;
            UIController.instance.firstHidden.SetActive(false);
        }

        UI_InventoryElement newElement = Instantiate(ui_inventory_Prefab,parent);
        inventory_ui.Add(newElement);

        newElement.SetInventoryData(element);

        if(LevelEditor.instance != null) {
            LevelEditor.instance.CheckInventoryElementAsRequired(element.objName);
        }
    }

    //empty to set
    public void InventoryEmptyness() {
        // Does nothing while any UI entry remains.
        if(inventory_ui.Count <= 0) {
            if(UIController.instance != null) {
                UIController.instance.firstHidden.SetActive(true);
            }
        }
    }

    //Inventory action check, action from action controller
    public bool CheckInventoryAction(InventoryAction action) {
        // A closed inventory always yields false, so an action succeeds only while the inventory
        // is open with a matching item highlighted, e.g. requiredName "Key" against a selected
        // objName "Key".
        if (openened) {
            Debug.Log(action.requiredName + " " + inventory_ui[selectedElement].MyElement().objName);
            if(inventory_ui.Count > 0) {
                if (action.requiredName == inventory_ui[selectedElement].MyElement().objName)
                {
                    ElementActionComplete();
                    return true;
                }
            }
        }

        return false;
    }

    void ElementActionComplete() { //remove element from list and from a inventory
        // Unity's Destroy takes effect at the end of the frame, so the references stay valid for
        // the list removals that follow.
        inventory.Remove(inventory_ui[selectedElement].MyElement());
        if(inventory_ui[selectedElement].MyElement() != null) {
            Destroy(inventory_ui[selectedElement].MyElement().gameObject);
        }
        
        Destroy(inventory_ui[selectedElement].gameObject);
        inventory_ui.Remove(inventory_ui[selectedElement]);
        
        // Closing clears openened and restores movement; the next open starts at index 0.
        CloseInventory();
    }
}
