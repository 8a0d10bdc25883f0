// Stand-in for NGUI's UIPanel: holds its alpha, depth and clipping mode; there are no draw calls to rebuild.
using UnityEngine;

public class UIPanel : UIRect
{
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

    float mAlpha = 1f;

    public int depth { get; set; }

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public void RebuildAllDrawCalls() { }
}
