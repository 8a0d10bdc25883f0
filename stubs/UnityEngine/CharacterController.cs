// Stand-in for the engine's CharacterController: Move shifts the transform; hit by rays as the box around its capsule.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }

        internal override Bounds LocalBox
        {
            get { return new Bounds(center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius)); }
        }

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            return CollisionFlags.None;
        }
    }
}
