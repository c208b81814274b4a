/*
 * Pushes a rigidbody on the horizontal plane each physics step, using the joystick's vertical axis
 * for forward and its horizontal axis for right.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoystickPlayerExample : MonoBehaviour
{
    public float speed;
    public VariableJoystick variableJoystick;
    public Rigidbody rb;

    public void FixedUpdate()
    {
        Vector3 direction = Vector3.forward * variableJoystick.Vertical + Vector3.right * variableJoystick.Horizontal;
        // VelocityChange ignores mass. Scaling by fixedDeltaTime makes speed the velocity gained
        // per second at full deflection.
        rb.AddForce(direction * speed * Time.fixedDeltaTime, ForceMode.VelocityChange);
    }
}
