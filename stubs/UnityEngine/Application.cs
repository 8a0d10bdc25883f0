// Stand-in for the engine's Application: folders set by the host (EngineLoop.Setup), the Mac player, level loading.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static readonly string tempRoot = Path.Combine(Path.GetTempPath(), "engine-stand-in");
        public static string dataPath { get; internal set; } = Path.Combine(tempRoot, "data");
        public static string streamingAssetsPath { get; internal set; } = Path.Combine(tempRoot, "streaming");
        public static string persistentDataPath { get; internal set; } = Path.Combine(tempRoot, "user");

        public static RuntimePlatform platform { get { return RuntimePlatform.OSXPlayer; } }
        public static bool isEditor { get { return false; } }
        /// English unless the host sets another language.
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static int loadedLevel { get; private set; } = -1;
        public static string loadedLevelName { get; private set; } = "";
        internal static void SetLevel(int index, string name) { loadedLevel = index; loadedLevelName = name; }
        internal static void ResetLevel() { SetLevel(-1, ""); }

        /// Loads at the start of the next frame.
        public static void LoadLevel(int index) { EngineLoop.RequestLoad(index, false, null); }
        public static void LoadLevel(string name) { EngineLoop.RequestLoad(EngineLoop.SceneIndex(name), false, null); }
        public static void LoadLevelAdditive(int index) { EngineLoop.RequestLoad(index, true, null); }

        /// Progress moves to 0.9 over a few frames; the level then loads once allowSceneActivation is set.
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            int index = EngineLoop.SceneIndex(name);
            if (!EngineLoop.HasScene(index))
            {
                EngineLoop.RequestLoad(index, false, null);   // logs the error
                op.Finish();
                return op;
            }
            EngineLoop.tickers.Add(() =>
            {
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.progress < 0.9f || !op.allowSceneActivation) return true;
                EngineLoop.RequestLoad(index, false, op.Finish);
                return false;
            });
            return op;
        }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { EngineLoop.Quit(); }
    }
}
