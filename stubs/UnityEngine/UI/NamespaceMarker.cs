// Stand-in for the engine's UnityEngine.UI namespace: src only imports it (HotSpotInteraction.cs), so it holds one internal marker type.
namespace UnityEngine.UI
{
    static class NamespaceMarker { }
}
