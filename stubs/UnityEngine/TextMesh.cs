// Stand-in for the engine's TextMesh: holds its text, font and alignment.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; } = new Font();
        public TextAlignment alignment { get; set; }
    }
}
