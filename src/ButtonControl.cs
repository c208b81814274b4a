/*
 * A menu entry that shows a plain or a highlighted graphic for the current language, tilts and
 * enlarges itself while chosen, and passes clicks on to its Unity Button. A parent Menu calls
 * ChooseButton on every entry to mark one as current, and SetLocalizationLanguage to switch
 * between the ru and en graphic pairs. Enter lets the entry ask that Menu to make it current.
 * Subclasses override the virtual hooks to add selection visuals or to block clicks.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonControl : MonoBehaviour
{
    /// <summary>
    /// When false, a chosen button is scaled up but not tilted.
    /// </summary>
    public bool rotateSelected = true;

    public GameObject ruMenu;
    public GameObject enMenu;
    [Serializable]
    public class ButtonInterface
    {
        public GameObject basic;
        public GameObject selected;
        /// <summary>
        /// Shows selected and hides basic when select is true, and the reverse otherwise; does
        /// nothing unless both objects are set.
        /// </summary>
        public void Choice(bool select)
        {
            if(basic!=null && selected != null)
            {
                basic.SetActive(!select);
                selected.SetActive(select);
            }
        }

        /// <summary>
        /// Shows or hides both graphics together, so the language pair not in use stays fully
        /// hidden.
        /// </summary>
        public void Activate(bool activate)
        {
            if (basic != null && selected != null)
            {
                basic.SetActive(activate);
                selected.SetActive(activate);
            }
        }
    }
    [SerializeField] protected ButtonInterface ru;

    [SerializeField] protected ButtonInterface en;
    Button bt;

    /// <summary>
    /// Starts null, so ChooseButton falls back to ru until SetLocalizationLanguage picks a pair.
    /// </summary>
    protected ButtonInterface activeInterface;
    private void Awake()
    {
        bt = GetComponent<Button>();
    }

    public virtual void ChooseButton(bool chose)
    {
        if(activeInterface==null)activeInterface = ru;

        if (activeInterface != null)
        {
            if (chose)
            {
                activeInterface.Choice(true);
                // A 10 degree z tilt and a 1.1 scale mark the chosen entry; the else branch resets
                // both.
                if(rotateSelected)transform.localEulerAngles = new Vector3(0, 0, 10);
                transform.localScale = Vector3.one * 1.1f;
                if(GetComponent<LevelSelector>()!=null)GetComponent<LevelSelector>().selected.SetActive(true);
            }
            else
            {
                activeInterface.Choice(false);
                transform.localEulerAngles = Vector3.zero;
                transform.localScale = Vector3.one;
                if (GetComponent<LevelSelector>() != null) GetComponent<LevelSelector>().selected.SetActive(false);
            }
        }
    }

    public void SetLocalizationLanguage(string lng)
    {
        if (ruMenu!=null && enMenu != null)
        {
            // Any value other than "ru" selects the English pair.
            if (lng == "ru")
            {
                ruMenu.SetActive(true);
                enMenu.SetActive(false);
                activeInterface = ru;
                ru.Activate(true);
                en.Activate(false);
            }
            else
            {
                ruMenu.SetActive(false);
                enMenu.SetActive(true);
                activeInterface = en;
                ru.Activate(false);
                en.Activate(true);
            }
        }
    }

    public virtual void OnClick()
    {
        if (bt != null)
        {
            bt.onClick.Invoke();
        }
    }

    public virtual void Deselect() {}

    public virtual void Enter()
    {
        SelectButton();
    }

    protected virtual void SelectButton() {
        // Requires a Menu on this object or a parent; that Menu makes this entry current and
        // refreshes every entry's look.
        GetComponentInParent<Menu>().SetButtonAsCurrent(this);
    }


}
