// Stand-in for the engine's Physics queries: rays (and sphere casts) against the live colliders, filtered by layer mask.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static List<RaycastHit> CastAll(Ray ray, float radius, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            var all = Object.FindObjectsOfType(typeof(Collider)) as Collider[];
            if (all == null) return hits;
            foreach (Collider c in all)
            {
                if (c == null || !c.IsLive || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                RaycastHit h;
                if (c.Cast(ray, radius, distance, out h)) hits.Add(h);
            }
            // Hits are sorted nearest first here, but Unity gives RaycastAll and SphereCastAll
            // hits in no set order, so code relying on this order works only in this stub.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = CastAll(ray, 0f, distance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(ray, 0f, distance, layerMask).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), distance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(ray, radius, distance, layerMask).ToArray();
        }
    }
}
