// Stand-in for the engine's RigidbodyInterpolation setting.
namespace UnityEngine
{
    public enum RigidbodyInterpolation { None, Interpolate }
}
