// Stand-in for the engine's Camera: holds its settings and projects points with a perspective model (no rendering).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public float[] layerCullDistances { get; set; } = new float[32];

        // The camera draws to the whole screen.
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
        /// <summary>
        /// Derived from the screen and read-only here, while Unity's aspect can also be set.
        /// </summary>
        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        bool IsLive { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.IsLive) return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                var all = Object.FindObjectsOfType(typeof(Camera)) as Camera[];
                if (all != null) foreach (Camera c in all) if (c != null && c.IsLive) list.Add(c);
                return list.ToArray();
            }
        }
        public static int allCamerasCount { get { return allCameras.Length; } }
        public static int GetAllCameras(Camera[] cameras)
        {
            Camera[] all = allCameras;
            int n = System.Math.Min(all.Length, cameras.Length);
            System.Array.Copy(all, cameras, n);
            return n;
        }

        // Camera space: position and rotation of the transform (scale ignored), looking along +z.
        Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }
        float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = ToLocal(position);
            float th = TanHalfFov;
            return new Vector3(0.5f + 0.5f * l.x / (l.z * th * aspect), 0.5f + 0.5f * l.y / (l.z * th), l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float z = position.z, th = TanHalfFov;
            return ToWorld(new Vector3((position.x - 0.5f) * 2f * th * aspect * z, (position.y - 0.5f) * 2f * th * z, z));
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // The ray starts on the near plane and runs away from the camera's position.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(o, o - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
