/*
 * Debug hotkeys that survive scene loads: Tab deletes all PlayerPrefs and quits, and Caps Lock
 * toggles the player's immortal flag.
 */
using UnityEngine;

public class DataDeleter : MonoBehaviour
{
    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            PlayerPrefs.DeleteAll();
            Application.Quit();
        }
        if(Input.GetKeyDown(KeyCode.CapsLock) && Player.instance != null)
        {
            Player.instance.immortal = !(Player.instance.immortal);
        }
    }
}
