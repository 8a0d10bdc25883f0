// Stand-in for the engine's Font: a font asset and its material.
namespace UnityEngine
{
    public class Font : Object
    {
        public Material material { get; set; } = new Material(Shader.Find("GUI/Text Shader"));
    }
}
