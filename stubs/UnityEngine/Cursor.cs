// Stand-in for the engine's Cursor (no pointer image here).
namespace UnityEngine
{
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
