// Stand-in for the engine's RuntimePlatform (the members the code compares with).
namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, BlackBerryPlayer = 22 }
}
