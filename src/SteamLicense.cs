/*
 * Quits the application at Start when SteamManager reports that Steam is not initialized.
 */
using UnityEngine;

public class SteamLicense : MonoBehaviour {

    void Start() {
        CheckLicense();
    }

    //If !Steam.Initialized Game quit
    void CheckLicense() {
        if (!SteamManager.Initialized) {
            Debug.Log("PIRATE! Or Check your STEAM connection!");
            Application.Quit(); 
        }
    }
}
