/*
 * When the object starts, the camera follows newTarget for timer seconds and is then set to follow
 * the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraFocusTime : MonoBehaviour
{
    public Transform newTarget;
    public float timer;

    private bool done;

    private void Start()
    {
        if (!done)
        {
            StartCoroutine(StartCameraAction());
            done = true;
        }
    }

    private IEnumerator StartCameraAction()
    { 
            CameraController.instance.SetTarget(newTarget);
            yield return new WaitForSeconds(timer);
            // The camera is set to the player no matter which target it had before.
            CameraController.instance.SetTarget(Player.instance.transform);
    }
}
