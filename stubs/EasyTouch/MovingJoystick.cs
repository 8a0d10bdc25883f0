// Stand-in for EasyTouch's MovingJoystick: the joystick name and axis handed to On_JoystickMove.
using UnityEngine;

public class MovingJoystick
{
    public string joystickName;
    public Vector2 joystickAxis;

    /// <summary>The axis direction measured clockwise from straight up (+y), in degrees or radians.</summary>
    public float Axis2Angle(bool inDegrees)
    {
        float angle = Mathf.Atan2(joystickAxis.x, joystickAxis.y);
        return inDegrees ? angle * Mathf.Rad2Deg : angle;
    }
}
