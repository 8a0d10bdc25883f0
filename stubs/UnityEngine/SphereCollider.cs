// Stand-in for the engine's SphereCollider: a sphere (center, radius) under its transform.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter { get { return transform.localToWorldMatrix.MultiplyPoint3x4(center); } }
        // The engine scales the radius by the largest axis scale.
        internal float WorldRadius
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                float s = Mathf.Max(new Vector3(m.m00, m.m10, m.m20).magnitude,
                          Mathf.Max(new Vector3(m.m01, m.m11, m.m21).magnitude, new Vector3(m.m02, m.m12, m.m22).magnitude));
                return Mathf.Abs(radius) * s;
            }
        }

        internal override bool Cast(Ray ray, float inflate, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c = WorldCenter, oc = ray.origin - c;
            float r = WorldRadius + inflate;
            float b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r;
            // A ray starting inside the inflated sphere gives no hit; Unity's Raycast misses too,
            // but its SphereCastAll reports that overlap as a hit with distance zero.
            if (cc < 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f || t > maxDistance) return false;
            Vector3 p = ray.GetPoint(t);
            hit.normal = (p - c).normalized;
            hit.point = p - hit.normal * inflate;
            hit.distance = t;
            hit.collider = this;
            return true;
        }
    }
}
