// Stand-in for the engine's Screen: a window of the size the host sets (default 1280x800).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 800;
        public static int sleepTimeout { get; set; }
        public static bool showCursor { get; set; } = true;
        public static bool lockCursor { get; set; }
        public static Resolution[] resolutions { get { return new[] { new Resolution { width = width, height = height } }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
