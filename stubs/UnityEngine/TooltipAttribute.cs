// Stand-in for the engine's TooltipAttribute (editor only, no effect here).
namespace UnityEngine
{
    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}
