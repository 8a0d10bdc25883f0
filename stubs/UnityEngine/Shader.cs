// Stand-in for the engine's Shader: a named shader; Find always gives one with that name.
namespace UnityEngine
{
    public class Shader : Object
    {
        public bool isSupported { get { return true; } }

        public static Shader Find(string name) { return new Shader { name = name }; }
    }
}
