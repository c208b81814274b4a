/*
 * Picks a two-letter language code at startup, Russian for a Russian system language and English
 * otherwise, and ChangeLanguage toggles between them.
 */
using UnityEngine;

public class LocalizationSystem : MonoBehaviour
{
	public static LocalizationSystem instance;

	public string language;

	private void Awake()
	{
		instance = this;
		if (Application.systemLanguage == SystemLanguage.Russian)
		{
			language = "ru";
		}
		else
		{
			language = "en";
		}
	}

	public void ChangeLanguage()
	{
		Change();
	}

	private void Change()
	{
		if (language == "ru")
		{
			language = "en";
		}
		else
		{
			language = "ru";
		}
	}
}
