// Stand-in for the engine's RigidbodyConstraints flags (the engine's values).
namespace UnityEngine
{
    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112
    }
}
