// Stand-in for the engine's Resources: loads files from the resources folder the host sets (EngineLoop.Setup).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// Load("a/b") takes the first of a/b, a/b.prefab.xml, .xml, .txt, .json, .bytes, .png, .jpg, .jpeg;
    /// the asset kind follows AssetLoader. A missing file gives null. Loads are cached as in the engine.
    public static class Resources
    {
        static readonly string[] exts = { "", AssetLoader.PrefabExt, ".xml", ".txt", ".json", ".bytes", ".png", ".jpg", ".jpeg" };
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (EngineLoop.resourcesPath == null) return null;
            foreach (string ext in exts)
            {
                string file = Path.Combine(EngineLoop.resourcesPath, path + ext);
                if (!File.Exists(file)) continue;
                if (cache.TryGetValue((file, systemTypeInstance), out Object o) && o) return o;
                return cache[(file, systemTypeInstance)] = AssetLoader.Load(file, File.ReadAllBytes(file), systemTypeInstance);
            }
            return null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        /// Editor-only in the engine: the player finds nothing.
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object { return null; }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }
}
