// Stand-in for the engine's Rigidbody: holds its settings; position and rotation move the transform (no simulation).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float sleepVelocity { get; set; }
        public float sleepAngularVelocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }

        /// <summary>
        /// This moves the transform at once here, while Unity applies MovePosition during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { position = p; }
        public void MoveRotation(Quaternion r) { rotation = r; }
        /// <summary>
        /// Sleep and WakeUp do nothing here.
        /// </summary>
        public void Sleep() { }
        public void WakeUp() { }
    }
}
