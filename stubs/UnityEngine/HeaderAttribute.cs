// Stand-in for the engine's HeaderAttribute (editor only, no effect here).
namespace UnityEngine
{
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }
}
