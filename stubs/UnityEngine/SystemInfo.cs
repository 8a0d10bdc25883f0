// Stand-in for the engine's SystemInfo: a fixed device id per data folder.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// A SHA-1 of Application.persistentDataPath in hex, so each data folder is one device.
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath))).ToLowerInvariant(); }
        }
        public static int systemMemorySize { get { return 8192; } }
        public static bool supportsImageEffects { get { return true; } }
    }
}
