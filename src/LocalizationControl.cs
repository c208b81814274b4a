/*
 * Shows the ru image and hides the en image for the language "ru", and does the reverse for any
 * other value.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationControl : MonoBehaviour
{
    public Image en;
    public Image ru;

    public void SetLocalizationLanguage(string lng)
    {
        if (lng == "ru")
        {
            en.enabled = false;
            ru.enabled = true;
        }
        else
        {
            en.enabled = true;
            ru.enabled = false;
        }
    }
}
