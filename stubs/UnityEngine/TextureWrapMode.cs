// Stand-in for the engine's TextureWrapMode.
namespace UnityEngine
{
    public enum TextureWrapMode { Repeat, Clamp }
}
