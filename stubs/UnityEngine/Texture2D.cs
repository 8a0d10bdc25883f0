// Stand-in for the engine's Texture2D: a pixel grid; LoadImage takes PNG/JPEG bytes and reads only their size.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        byte[] m_ImageBytes;

        public Texture2D(int width, int height) { Size(width, height); }

        void Size(int w, int h) { width = w; height = h; m_Pixels = new Color[Math.Max(0, w) * Math.Max(0, h)]; }

        // Keeps the image bytes and takes the image size from the PNG or JPEG header (pixels are not decoded).
        // Bytes that are neither leave the engine's 8x8 error texture and return false.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (data == null || !(PngSize(data, out w, out h) || JpegSize(data, out w, out h))) { Size(8, 8); m_ImageBytes = null; return false; }
            Size(w, h);
            m_ImageBytes = data;
            return true;
        }

        static bool PngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
            w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
            h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
            return w > 0 && h > 0;
        }

        static bool JpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) return false;
                byte marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                int len = d[i + 2] << 8 | d[i + 3];
                // Start-of-frame markers C0..CF, except DHT (C4), JPG (C8) and DAC (CC).
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + len;
            }
            return false;
        }

        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return new Color();
            // Coordinates outside the texture are always clamped here, whatever wrapMode says; in
            // Unity, GetPixel clamps or repeats them according to the wrap mode.
            x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels[y * width + x];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            m_Pixels[y * width + x] = color;
            m_ImageBytes = null;
        }
        /// <summary>
        /// Does nothing in this stub; in Unity, Apply uploads the pixels set since the last call to
        /// the GPU.
        /// </summary>
        public void Apply() { }

        // The loaded PNG as it came, otherwise the pixels as an 8-bit RGBA PNG.
        public byte[] EncodeToPNG()
        {
            // A JPEG loaded with LoadImage has no decoded pixels, so it comes out as a blank PNG
            // of its size, unlike Unity, which encodes the decoded image.
            if (m_ImageBytes != null && PngSize(m_ImageBytes, out _, out _)) return m_ImageBytes;
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = m_Pixels[y * width + x];
                    raw.WriteByte(Byte(c.r)); raw.WriteByte(Byte(c.g)); raw.WriteByte(Byte(c.b)); raw.WriteByte(Byte(c.a));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte Byte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f); }
        static void BE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BE(tail, 0, ~crc);
            s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(tail, 0, 4);
        }
    }
}
