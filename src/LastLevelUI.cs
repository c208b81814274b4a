/*
 * Hides its own object each time it is enabled while a LastLevelTrigger instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class LastLevelUI : MonoBehaviour
{
    private void OnEnable()
    {
        if(LastLevelTrigger.instance != null)
            gameObject.SetActive(false);
    }
}
