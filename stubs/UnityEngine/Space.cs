// Stand-in for the engine's Space (world or local axes for Transform.Rotate).
namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }
}
