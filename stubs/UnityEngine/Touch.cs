// Stand-in for the engine's Touch (there is no touch screen here: Input.touchCount is 0).
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }
}
