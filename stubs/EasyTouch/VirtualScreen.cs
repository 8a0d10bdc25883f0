// Stand-in for EasyTouch's VirtualScreen: the screen size joystick areas are laid out in (the real screen here).
using UnityEngine;

public static class VirtualScreen
{
    public static float width { get { return Screen.width; } }
    public static float height { get { return Screen.height; } }
}
