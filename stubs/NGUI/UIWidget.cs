// Stand-in for NGUI's UIWidget: a rectangle (centred on its transform) with size, colour, depth and anchors; draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    public delegate void OnDimensionsChanged();

    /// <summary>Raised when the width or height changes.</summary>
    public OnDimensionsChanged onChange;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

    Color mColor = Color.white;
    int mWidth = 100;
    int mHeight = 100;
    int mDepth;
    float mAspectRatio = 1f;
    bool mNotifying;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { if (mWidth != value && keepAspectRatio != AspectRatioSource.BasedOnHeight) SetDimensions(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { if (mHeight != value && keepAspectRatio != AspectRatioSource.BasedOnWidth) SetDimensions(mWidth, value); }
    }

    /// <summary>Visible when enabled, active in the hierarchy and not transparent (no clipping or draw order here).</summary>
    public bool isVisible { get { return enabled && gameObject.activeInHierarchy && mColor.a > 0.001f; } }

    public virtual Material material { get; set; }

    /// <summary>Nothing is drawn here, so a widget never has a draw call.</summary>
    public UIDrawCall drawCall { get { return null; } }

    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    /// <summary>Bottom-left, top-left, top-right and bottom-right corners in the widget's own space.</summary>
    public Vector3[] localCorners
    {
        get
        {
            float x = mWidth * 0.5f, y = mHeight * 0.5f;
            return new[] { new Vector3(-x, -y, 0f), new Vector3(-x, y, 0f), new Vector3(x, y, 0f), new Vector3(x, -y, 0f) };
        }
    }

    /// <summary>The same corners in world space.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < c.Length; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    public Vector3 worldCenter { get { return transform.position; } }

    public void MarkAsChanged() { }

    public void SetDimensions(int w, int h)
    {
        if (mWidth == w && mHeight == h) return;
        mWidth = w;
        mHeight = h;
        if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / mAspectRatio);
        else if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * mAspectRatio);
        else if (mHeight != 0) mAspectRatio = mWidth / (float)mHeight;
        if (onChange != null && !mNotifying)
        {
            mNotifying = true;
            try { onChange(); } finally { mNotifying = false; }
        }
    }

    /// <summary>Places the widget on the given rectangle (x, y its bottom-left corner in the parent's space).</summary>
    public void SetRect(float x, float y, float width, float height)
    {
        int w = Mathf.FloorToInt(width + 0.5f), h = Mathf.FloorToInt(height + 0.5f);
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Floor(x + width * 0.5f + 0.5f), Mathf.Floor(y + height * 0.5f + 0.5f), p.z);
        SetDimensions(w, h);
    }

    /// <summary>Fits the BoxCollider on this object, if any, to the widget.</summary>
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        box.center = Vector3.zero;
        box.size = new Vector3(mWidth, mHeight, 0f);
    }

    internal override Vector4 LocalEdges(Transform relativeTo)
    {
        Vector3[] c = worldCorners;
        Vector3 bl = c[0], tr = c[2];
        if (relativeTo != null) { bl = relativeTo.InverseTransformPoint(bl); tr = relativeTo.InverseTransformPoint(tr); }
        return new Vector4(bl.x, bl.y, tr.x, tr.y);
    }

    /// <summary>Each anchored side follows its target; a side without a target stays where it is.</summary>
    protected override void OnAnchor()
    {
        Transform parent = transform.parent;
        Vector4 e = LocalEdges(parent);
        float l = leftAnchor.target != null ? AnchorValue(leftAnchor, parent, true) : e.x;
        float r = rightAnchor.target != null ? AnchorValue(rightAnchor, parent, true) : e.z;
        float b = bottomAnchor.target != null ? AnchorValue(bottomAnchor, parent, false) : e.y;
        float t = topAnchor.target != null ? AnchorValue(topAnchor, parent, false) : e.w;
        SetRect(l, b, r - l, t - b);
    }
}
