// Stand-in for the engine's AddComponentMenu (editor only, no effect here).
namespace UnityEngine
{
    public sealed class AddComponentMenu : System.Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
