// Stand-in for the engine's PlayerPrefs: key/value pairs kept in PlayerPrefs.xml under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine
{
    /// File format: <prefs><string key="k">text</string><int key="k">1</int></prefs>; written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.xml"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (XElement e in XDocument.Load(FilePath).Root.Elements())
                        values[(string)e.Attribute("key")] = e.Name == "int" ? (object)(int)e : e.Value;
                return values;
            }
        }

        static void Write()
        {
            var root = new XElement("prefs");
            foreach (var kv in Values)
                root.Add(new XElement(kv.Value is int ? "int" : "string", new XAttribute("key", kv.Key), kv.Value));
            Directory.CreateDirectory(Application.persistentDataPath);
            new XDocument(root).Save(FilePath);
        }

        /// Drops the cache, so the next access reads the file of the current persistentDataPath.
        internal static void Forget() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : ""; }
        /// <summary>
        /// SetString and SetInt rewrite the whole file on every call here, while Unity keeps
        /// changes in memory until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Write(); }
        public static void SetInt(string key, int value) { Values[key] = value; Write(); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }
    }
}
