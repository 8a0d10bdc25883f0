// Stand-in for the engine's PropertyAttribute: base of inspector field attributes.
namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : System.Attribute { }
}
