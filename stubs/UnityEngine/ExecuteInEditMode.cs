// Stand-in for the engine's ExecuteInEditMode (editor only, no effect here).
namespace UnityEngine
{
    public sealed class ExecuteInEditMode : System.Attribute { }
}
