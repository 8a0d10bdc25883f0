// Stand-in for the engine's AssetBundle: a zip file whose entries are assets (see AssetLoader for the kinds).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// Each entry is an asset named by its path without extension, also reachable by its file name without
    /// extension (case-insensitive). ".prefab.xml" entries are GameObject assets.
    public class AssetBundle : Object
    {
        readonly Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        readonly List<string> order = new List<string>();
        readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        AssetBundle() { }

        /// A bundle from the bytes of a zip file, or null (with an error) when they are not one.
        internal static AssetBundle FromBytes(byte[] data, string name)
        {
            var bundle = new AssetBundle { name = name };
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        var ms = new MemoryStream();
                        using (Stream s = e.Open()) s.CopyTo(ms);
                        bundle.entries[e.FullName] = ms.ToArray();
                        bundle.order.Add(e.FullName);
                        string path = AssetLoader.AssetName(e.FullName);
                        bundle.names.TryAdd(path, e.FullName);
                        bundle.names.TryAdd(Path.GetFileName(path), e.FullName);
                    }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded because it is not a valid AssetBundle.");
                return null;
            }
            return bundle;
        }

        public bool Contains(string name) { return names.ContainsKey(name); }

        public Object Load(string name, Type type)
        {
            return names.TryGetValue(name, out string entry) ? LoadEntry(entry, type) : null;
        }

        Object LoadEntry(string entry, Type type)
        {
            if (loaded.TryGetValue((entry, type), out Object o) && o) return o;
            return loaded[(entry, type)] = AssetLoader.Load(entry, entries[entry], type);
        }

        /// The bundle's (first) prefab.
        public Object mainAsset
        {
            get
            {
                foreach (string entry in order)
                    if (entry.EndsWith(AssetLoader.PrefabExt, StringComparison.OrdinalIgnoreCase)) return LoadEntry(entry, typeof(GameObject));
                return null;
            }
        }

        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest(() => Load(name, type)); }

        public Object[] LoadAll(Type type)
        {
            var all = new List<Object>();
            foreach (string entry in order)
            {
                Object o = LoadEntry(entry, type);
                if (o) all.Add(o);
            }
            return all.ToArray();
        }

        /// Frees the bundle; with true the assets loaded from it are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in loaded.Values) EngineLoop.DestroyNow(o);
            loaded.Clear();
            entries.Clear();
            names.Clear();
            order.Clear();
            destroyed = true;
        }
    }
}
