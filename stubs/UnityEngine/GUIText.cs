// Stand-in for the engine's GUIText component.
namespace UnityEngine
{
    public class GUIText : Behaviour { }
}
