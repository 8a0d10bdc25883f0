// Stand-in for the engine's Debug: logs go to the console; drawing helpers do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// False as in the users' release build; a test or the host may set it.
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
