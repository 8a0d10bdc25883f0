// Stand-in for the engine's QualitySettings: the current quality level.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static int s_Level;
        public static int GetQualityLevel() { return s_Level; }
    }
}
