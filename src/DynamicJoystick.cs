/*
 * A touch joystick whose background is hidden until pressed. It appears at the press point and is
 * dragged along when the handle is pulled past moveThreshold, then hides again on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DynamicJoystick : Joystick {

    [SerializeField] private float moveThreshold = 1;

    /// <summary>
    /// The setter stores the absolute value, so a negative threshold becomes positive.
    /// </summary>
    public float MoveThreshold { get { return moveThreshold; } set { moveThreshold = Mathf.Abs(value); } }

    protected override void Start()
    {
        // Passes the serialized value back through the setter, which turns a negative inspector
        // value positive.
        MoveThreshold = moveThreshold;
        base.Start();
        background.gameObject.SetActive(false);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        background.anchoredPosition = ScreenPointToAnchoredPosition(eventData.position);
        background.gameObject.SetActive(true);
        base.OnPointerDown(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        background.gameObject.SetActive(false);
        base.OnPointerUp(eventData);
    }

    protected override void HandleInput(float magnitude, Vector2 normalised, Vector2 radius, Camera cam)
    {
        if (magnitude > moveThreshold)
        {
            // The background moves by the overshoot. With magnitude 1.5, threshold 1, normalised
            // (1,0) and radius (50,50), it shifts by (25,0).
            Vector2 difference = normalised * (magnitude - moveThreshold) * radius;
            background.anchoredPosition += difference;
        }
        base.HandleInput(magnitude, normalised, radius, cam);
    }
}
