// Stand-in for the engine's GeometryUtility: a camera's view frustum as planes, and box-against-planes tests.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; every normal points into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 c = camera.transform.position, f = camera.transform.forward;
            float near = camera.nearClipPlane, far = camera.farClipPlane;
            Vector3 inside = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, (near + far) * 0.5f));
            Vector3 bl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, far)), tl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, far));
            Vector3 br = camera.ViewportToWorldPoint(new Vector3(1f, 0f, far)), tr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, far));
            return new[]
            {
                Side(c, bl, tl, inside), Side(c, br, tr, inside), Side(c, bl, br, inside), Side(c, tl, tr, inside),
                new Plane(f, c + f * near), new Plane(-f, c + f * far)
            };
        }

        static Plane Side(Vector3 apex, Vector3 a, Vector3 b, Vector3 inside)
        {
            Vector3 n = Vector3.Cross(a - apex, b - apex).normalized;
            if (Vector3.Dot(n, inside - apex) < 0f) n = -n;
            return new Plane(n, apex);
        }

        // False when the box lies wholly behind any plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal;
                float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (Vector3.Dot(n, c) + p.distance + r < 0f) return false;
            }
            return true;
        }
    }
}
