// Stand-in for the engine's Collider: a shape that rays can hit (an oriented local box unless a subclass says otherwise).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The box in local space that stands for this collider's shape.
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }

        internal bool IsLive { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public Bounds bounds
        {
            get
            {
                if (this is SphereCollider s) { float r = s.WorldRadius; return new Bounds(s.WorldCenter, new Vector3(r, r, r) * 2f); }
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds b = LocalBox;
                Vector3 e = b.extents;
                var ext = new Vector3(
                    Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                    Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                    Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
                return new Bounds(m.MultiplyPoint3x4(b.center), ext * 2f);
            }
        }

        // Casts a ray (a sphere of the given radius when inflate > 0) against this shape; a ray starting inside misses, as in the engine.
        internal virtual bool Cast(Ray ray, float inflate, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Matrix4x4 w2l = transform.worldToLocalMatrix;
            Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
            Bounds box = LocalBox;
            if (inflate > 0f)
            {
                // A world distance along each local axis, through the rows of the inverse matrix.
                box.extents += new Vector3(
                    inflate * new Vector3(w2l.m00, w2l.m01, w2l.m02).magnitude,
                    inflate * new Vector3(w2l.m10, w2l.m11, w2l.m12).magnitude,
                    inflate * new Vector3(w2l.m20, w2l.m21, w2l.m22).magnitude);
            }
            Vector3 lo = box.min, hi = box.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
            }
            if (axis < 0 || tmin > tmax || tmin < 0f || tmin > maxDistance) return false;
            var n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            // Normals go to world space by the transpose of the inverse matrix.
            Vector3 wn = new Vector3(w2l.m00 * n.x + w2l.m10 * n.y + w2l.m20 * n.z,
                                     w2l.m01 * n.x + w2l.m11 * n.y + w2l.m21 * n.z,
                                     w2l.m02 * n.x + w2l.m12 * n.y + w2l.m22 * n.z).normalized;
            hit.distance = tmin;
            hit.normal = wn;
            hit.point = ray.GetPoint(tmin) - wn * inflate;
            hit.collider = this;
            return true;
        }
    }
}
