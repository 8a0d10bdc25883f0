// Stand-in for the engine's SleepTimeout constants.
namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
