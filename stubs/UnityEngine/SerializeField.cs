// Stand-in for the engine's SerializeField: a non-public field that is serialized (Instantiate copies it).
namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute { }
}
