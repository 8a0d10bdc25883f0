// Stand-in for the engine's RangeAttribute (editor only, no effect here).
namespace UnityEngine
{
    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
