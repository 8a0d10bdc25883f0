// Stand-in for the engine's Input: mouse, keys and axes that the host sets; anything never set reads 0/false.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static Vector3 mouse, lastMouse;
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }

        public static bool GetKey(KeyCode key) { return keysPressed.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysPressed.Contains(key); }

        /// A value the host set; "Mouse X"/"Mouse Y" default to the mouse movement of this frame (x 0.1).
        public static float GetAxis(string axisName)
        {
            if (axes.TryGetValue(axisName, out float v)) return v;
            if (axisName == "Mouse X") return (mouse.x - lastMouse.x) * 0.1f;
            if (axisName == "Mouse Y") return (mouse.y - lastMouse.y) * 0.1f;
            if (keyAxes.TryGetValue(axisName, out KeyCode[] k)) return (GetKey(k[0]) || GetKey(k[1]) ? 1f : 0f) - (GetKey(k[2]) || GetKey(k[3]) ? 1f : 0f);
            return 0f;
        }
        /// The engine's default key axes: "Vertical" W/Up and S/Down, "Horizontal" D/Right and A/Left.
        static readonly Dictionary<string, KeyCode[]> keyAxes = new Dictionary<string, KeyCode[]>
        {
            { "Vertical", new[] { KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow } },
            { "Horizontal", new[] { KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow } },
        };
        public static bool GetButton(string buttonName) { return keyAxes.TryGetValue(buttonName, out KeyCode[] k) && System.Array.Exists(k, GetKey); }
        public static bool GetButtonDown(string buttonName) { return GetButton(buttonName); }

        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static string[] GetJoystickNames() { return new string[0]; }

        // ---- stand-in only: what the host plays

        public static void SetMousePosition(Vector3 position) { mouse = position; }
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !held[button]) down[button] = true;
            if (!pressed && held[button]) up[button] = true;
            held[button] = pressed;
        }
        /// The key is held and down for the next frame only.
        public static void PressKey(KeyCode key) { keysPressed.Add(key); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) down[i] = up[i] = false;
            keysPressed.Clear();
            lastMouse = mouse;
        }
        internal static void Reset()
        {
            EndFrame();
            for (int i = 0; i < 3; i++) held[i] = false;
            axes.Clear();
            mouse = lastMouse = Vector3.zero;
        }
    }
}
