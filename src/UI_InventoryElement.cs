/*
 * A UI slot that shows an inventory item's sprite and keeps the InventoryElement it stands for, so
 * other code can read both back.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_InventoryElement : MonoBehaviour
{
    [SerializeField] Image image;

    InventoryElement myElement;

    public InventoryElement MyElement()
    {
        return myElement;
    }

    public Image MySprite()
    {
        return image;
    }

    /// <summary>
    /// Reads elem.ui_Sprite, so elem must not be null.
    /// </summary>
    public void SetInventoryData(InventoryElement elem)
    {
        image.sprite = elem.ui_Sprite;
        myElement = elem;
    }
}
