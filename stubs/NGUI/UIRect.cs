// Stand-in for NGUI's UIRect: the base of widgets and panels, holding the four anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One side's anchor: a target transform, a relative point on the target's side (0..1) and a pixel offset.</summary>
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public Transform cachedTransform { get { return transform; } }
    public GameObject cachedGameObject { get { return gameObject; } }

    public abstract float alpha { get; set; }

    /// <summary>Anchors all four sides to the edges of the target.</summary>
    public void SetAnchor(GameObject go)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, 0);
        rightAnchor.Set(t, 1f, 0);
        bottomAnchor.Set(t, 0f, 0);
        topAnchor.Set(t, 1f, 0);
        ResetAndUpdateAnchors();
    }

    /// <summary>Places the rectangle from its anchors at once (NGUI does this on its own update as well).</summary>
    public void ResetAndUpdateAnchors() { OnAnchor(); }

    protected virtual void OnAnchor() { }

    /// <summary>Left, bottom, right and top edges of this rectangle in the local space of <paramref name="relativeTo"/> (a point for a plain rect).</summary>
    internal virtual Vector4 LocalEdges(Transform relativeTo)
    {
        Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(transform.position) : transform.position;
        return new Vector4(p.x, p.y, p.x, p.y);
    }

    /// <summary>The edge an anchor gives in the local space of <paramref name="relativeTo"/>; 'horizontal' picks left/right.</summary>
    protected static float AnchorValue(AnchorPoint a, Transform relativeTo, bool horizontal)
    {
        UIRect rect = a.target.GetComponent<UIRect>();
        Vector4 s;
        if (rect != null) s = rect.LocalEdges(relativeTo);
        else
        {
            Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(a.target.position) : a.target.position;
            s = new Vector4(p.x, p.y, p.x, p.y);
        }
        return horizontal ? Mathf.Lerp(s.x, s.z, a.relative) + a.absolute
                          : Mathf.Lerp(s.y, s.w, a.relative) + a.absolute;
    }
}
