/// <summary>
/// Adds nothing to the base Joystick, so all of its behaviour is inherited.
/// </summary>
public class FixedJoystick : Joystick { } 
