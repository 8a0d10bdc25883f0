// Stand-in for the engine's ControllerColliderHit: what OnControllerColliderHit carries (no simulation sends it).
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        public GameObject gameObject { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }
}
