// Stand-in for the engine's Profiler: no memory is measured, so every size is 0.
namespace UnityEngine
{
    public static class Profiler
    {
        public static int GetRuntimeMemorySize(Object o) { return 0; }
    }
}
