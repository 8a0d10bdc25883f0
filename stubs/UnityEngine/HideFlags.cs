// Stand-in for the engine's HideFlags (held on an Object, no effect).
namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }
}
