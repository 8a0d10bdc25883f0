// Stand-in for EasyTouch's EasyJoystick: an on-screen joystick area and its move event (raised only by a host).
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
    public delegate void JoystickMoveHandler(MovingJoystick move);

#pragma warning disable CS0067 // no touch input here: nothing moves the stick
    public static event JoystickMoveHandler On_JoystickMove;
#pragma warning restore CS0067

    /// <summary>The joystick's touch area in screen pixels, top-left origin.</summary>
    public Rect areaRect;

    /// <summary>The stand-in's stick never moves, so there is no position to put back.</summary>
    public void ResetPosition()
    {
    }
}
