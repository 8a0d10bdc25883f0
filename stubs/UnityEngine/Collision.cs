// Stand-in for the engine's Collision: what the OnCollisionEnter message carries (no simulation sends it).
namespace UnityEngine
{
    public class Collision
    {
        public Transform transform { get; internal set; }
    }
}
