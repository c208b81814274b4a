/*
 * A WindowUI that shows a required avatar sprite; a null sprite keeps the current image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComponentRequiredWindow : WindowUI
{
    [SerializeField] private Image avatar;
    public void SetRequiredAvatar(Sprite s)
    {
        if (s != null) avatar.sprite = s;
    }


}
