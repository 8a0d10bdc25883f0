// Stand-in for the engine's FilterMode (texture filtering).
namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
}
