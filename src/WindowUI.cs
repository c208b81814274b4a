/*
 * A popup that tracks a world position on screen and tells the paw button whether a popup is
 * showing. Each LateUpdate projects targetPos through the camera into screen coordinates, so
 * SetWindowPosition takes world coordinates.
 */
using UnityEngine;

public class WindowUI : MonoBehaviour
{
    public Vector3 targetPos;

    private void LateUpdate()
    {
        if (CameraController.instance != null) transform.position = CameraController.instance.cam.WorldToScreenPoint(targetPos);
    }

    public void OpenWindow()
    {
        gameObject.SetActive(true);
        if (PawButton.instance != null) PawButton.instance.SetPaw(true);
    }

    public void CloseWindow()
    {
        gameObject.SetActive(false);
        if (PawButton.instance != null) PawButton.instance.SetPaw(false);
    }

    public void SetWindowPosition(Vector3 pos) {
        targetPos = pos;
    }

}
