// Stand-in for the engine's PrimitiveType (GameObject.CreatePrimitive).
namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Cube = 3 }
}
