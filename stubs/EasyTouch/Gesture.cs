// Stand-in for EasyTouch's Gesture: the data handed to a touch event handler.
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public int touchCount;
    public Vector2 position;
    public Vector2 startPosition;
    public Vector2 deltaPosition;
    public float deltaPinch;
    public float twistAngle;
}
