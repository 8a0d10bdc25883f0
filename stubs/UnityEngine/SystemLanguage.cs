// Stand-in for the engine's SystemLanguage (the languages the app has texts for).
namespace UnityEngine
{
    public enum SystemLanguage { English = 10, German = 15 }
}
