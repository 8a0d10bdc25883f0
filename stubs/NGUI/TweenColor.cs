// Stand-in for NGUI's TweenColor: Begin sets the target colour at once on the object's widget (no animation over time).
using UnityEngine;

public class TweenColor : MonoBehaviour
{
    public Color to = Color.white;

    Color mColor = Color.white;

    /// <summary>The colour of the widget on this object, or the tween's own colour when there is no widget.</summary>
    public Color value
    {
        get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : mColor; }
        set { mColor = value; UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        if (go == null) return null;
        TweenColor tc = go.GetComponent<TweenColor>();
        if (tc == null) tc = go.AddComponent<TweenColor>();
        tc.to = color;
        tc.value = color;
        tc.enabled = true;
        return tc;
    }
}
