// Stand-in for the engine's TextAsset: the bytes of a text or binary file, with its text.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }

        public byte[] bytes { get { return m_bytes; } }
        /// UTF-8 text without a byte-order mark.
        public string text { get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }
}
