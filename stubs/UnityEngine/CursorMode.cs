// Stand-in for the engine's CursorMode.
namespace UnityEngine
{
    public enum CursorMode { Auto }
}
