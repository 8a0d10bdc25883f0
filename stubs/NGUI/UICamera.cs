// Stand-in for NGUI's UICamera: the event settings of a UI camera and the static event state; the host clicks through Click/Notify.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }
    public enum EventType { World_3D, UI_3D, World_2D, UI_2D }

    /// <summary>One pointer's state during an event.</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
    }

    public delegate void VoidDelegate(GameObject go);
    public delegate void OnScreenResize();

    public static VoidDelegate onClick;
    public static OnScreenResize onScreenResize;
    public static ControlScheme currentScheme = ControlScheme.Mouse;
    /// <summary>Receives the events that hit no widget.</summary>
    public static GameObject fallThrough;
    public static MouseOrTouch currentTouch;
    public static Camera currentCamera;
    public static GameObject hoveredObject;

    public EventType eventType = EventType.UI_3D;
    public LayerMask eventReceiverMask = -1;
    public float rangeDistance = -1f;
    public bool useTouch = true;
    public bool useController = true;

    static readonly List<UICamera> sList = new List<UICamera>();
    static GameObject sSelected;

    /// <summary>The selected object; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
    public static GameObject selectedObject
    {
        get { return sSelected; }
        set
        {
            if (sSelected == value) return;
            GameObject old = sSelected;
            sSelected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (value != null && sSelected == value) Notify(value, "OnSelect", true);
        }
    }

    void OnEnable() { sList.Add(this); }
    void OnDisable() { sList.Remove(this); }

    /// <summary>Sends an NGUI event to an active object (to fallThrough when go is null); a click also raises onClick.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null) go = fallThrough;
        if (!NGUITools.GetActive(go)) return;
        if (funcName == "OnClick" && onClick != null) onClick(go);
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Stand-in only: the mouse over the 3D view, on no widget, as NGUI reports it: hover, and a press
    /// (down true/false; null: a move) go to fallThrough.</summary>
    public static void Pointer(bool? down)
    {
        if (hoveredObject != fallThrough)
        {
            if (hoveredObject != null) Notify(hoveredObject, "OnHover", false);
            hoveredObject = fallThrough;
            if (fallThrough != null) Notify(fallThrough, "OnHover", true);
        }
        if (down.HasValue) Notify(fallThrough, "OnPress", down.Value);
    }

    /// <summary>Stand-in only: the mouse coming to rest on go (null: on nothing): OnHover(false) to the old object, OnHover(true) to go.</summary>
    public static void Hover(GameObject go)
    {
        if (currentCamera == null && sList.Count > 0) currentCamera = sList[0].GetComponent<Camera>();
        if (hoveredObject == go) return;
        if (hoveredObject != null) Notify(hoveredObject, "OnHover", false);
        hoveredObject = go;
        if (go != null) Notify(go, "OnHover", true);
    }

    /// <summary>Stand-in only: a user's mouse click on go (null: on nothing) as NGUI delivers it: hover, press, select, release, click.</summary>
    public static void Click(GameObject go)
    {
        if (currentCamera == null && sList.Count > 0) currentCamera = sList[0].GetComponent<Camera>();
        GameObject target = go != null ? go : fallThrough;
        currentScheme = ControlScheme.Mouse;
        currentTouch = new MouseOrTouch { pos = Input.mousePosition, current = target, pressed = target };
        try
        {
            if (hoveredObject != target)
            {
                if (hoveredObject != null) Notify(hoveredObject, "OnHover", false);
                hoveredObject = target;
                if (target != null) Notify(target, "OnHover", true);
            }
            Notify(target, "OnPress", true);
            selectedObject = target;
            Notify(target, "OnPress", false);
            Notify(target, "OnClick", null);
        }
        finally { currentTouch = null; }
    }
}
