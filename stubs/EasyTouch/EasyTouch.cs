// Stand-in for EasyTouch's EasyTouch component: holds its settings; no touches are read or raised.
using System.Collections.Generic;
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
    public bool enabledNGuiMode;
    public bool enableRemote;
    public List<Camera> nGUICameras = new List<Camera>();
    public LayerMask nGUILayers;
    public KeyCode swipeKey;
    public KeyCode twistKey;
    public float minPinchLength;
    public Texture secondFingerTexture;
    public bool showSecondFinger;

    /// <summary>On the desktop the mouse is finger 0; no other finger is ever down.</summary>
    public static Vector2 GetFingerPosition(int fingerIndex)
    {
        return fingerIndex == 0 ? new Vector2(Input.mousePosition.x, Input.mousePosition.y) : Vector2.zero;
    }
}
