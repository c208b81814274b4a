/*
 * A component whose FixedUpdate has an empty body.
 */
using UnityEngine;

public class SteamOverlay : MonoBehaviour {

    private void FixedUpdate() {
    }
}
