// Stand-in for the touch joystick pack's base class Joystick and its VariableJoystick, outside code that
// no registry serves; written from what FixedJoystick, FloatingJoystick, DynamicJoystick, PawButton and
// JoystickPlayerExample call. A touch's offset from the background's centre, divided by the radius (half
// the background's size), is the input, kept within the unit circle; release sets it back to zero.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public float Horizontal => input.x;
    public float Vertical => input.y;

    [SerializeField] protected RectTransform background;

    RectTransform baseRect;
    Vector2 input = Vector2.zero;

    protected virtual void Start()
    {
        baseRect = GetComponent<RectTransform>();
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        Vector2 radius = background.sizeDelta / 2;
        input = (eventData.position - (Vector2)background.position) / radius;
        HandleInput(input.magnitude, input.normalized, radius, null);
    }

    protected virtual void HandleInput(float magnitude, Vector2 normalised, Vector2 radius, Camera cam)
    {
        if (magnitude > 1) input = normalised;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        input = Vector2.zero;
    }

    /// <summary>A screen point as an anchored position under this joystick's own rect.</summary>
    protected Vector2 ScreenPointToAnchoredPosition(Vector2 screenPosition)
    {
        return screenPosition - (Vector2)baseRect.position;
    }
}

/// <summary>The pack's joystick whose kind is chosen in the inspector; the scripts read only its input.</summary>
public class VariableJoystick : Joystick { }
