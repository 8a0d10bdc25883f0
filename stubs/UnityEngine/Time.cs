// Stand-in for the engine's Time: advances by EngineLoop.deltaTime with each frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
            // realtimeSinceStartup counts given steps, not wall-clock time as Unity does.
            realtimeSinceStartup += dt;
        }
        internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
    }
}
