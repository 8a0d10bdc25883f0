// Stand-in for the engine's WWW: reads file:// URLs over a few frames; http(s) only to a loopback host.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    /// file:// reads the file, progress moving 0.25 a frame; http:// or https:// to 127.0.0.1/localhost is a
    /// GET, or a url-encoded POST with a WWWForm, answered on the next frame; any other host ends in an error
    /// without sending anything. An HTTP status other than 2xx sets error to "<code> <reason>" (text keeps the body).
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        byte[] m_bytes;
        AssetBundle m_bundle;
        bool disposed;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Func<bool> tick;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) tick = ReadFile(Uri.UnescapeDataString(url.Substring(7)));
            else if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == "http" || uri.Scheme == "https") && uri.IsLoopback) tick = Send(uri, form);
            else tick = () => { End("Could not resolve host: " + (uri != null ? uri.Host : url)); return false; };
            EngineLoop.tickers.Add(() => !disposed && !isDone && tick());
        }

        public bool isDone { get; private set; }
        public float progress { get; private set; }
        /// After Dispose the engine's WWW has no native object left: error, bytes and text throw NullReferenceException.
        public string error { get { Alive(); return m_error; } private set { m_error = value; } }
        public byte[] bytes { get { Alive(); return m_bytes ?? new byte[0]; } }
        public string text { get { Alive(); return m_bytes == null ? "" : new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
        string m_error;
        void Alive() { if (disposed) throw new NullReferenceException("The WWW has been disposed."); }
        /// The downloaded zip as an AssetBundle (null when it failed or is not a zip).
        public AssetBundle assetBundle
        {
            get
            {
                if (m_bundle == null && isDone && error == null)
                    m_bundle = AssetBundle.FromBytes(m_bytes, AssetLoader.AssetName(Path.GetFileName(url.Split('?')[0])));
                return m_bundle;
            }
        }

        public void Dispose() { disposed = true; }

        void End(string err) { error = err; progress = 1f; isDone = true; }

        Func<bool> ReadFile(string path)
        {
            return () =>
            {
                if (m_bytes == null)
                {
                    if (!File.Exists(path)) { End("Couldn't open file " + path); return false; }
                    m_bytes = File.ReadAllBytes(path);
                }
                progress = Math.Min(1f, progress + 0.25f);
                isDone = progress >= 1f;
                return !isDone;
            };
        }

        Func<bool> Send(Uri uri, WWWForm form)
        {
            var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
            if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
            var task = client.SendAsync(request);
            return () =>
            {
                try
                {
                    HttpResponseMessage response = task.GetAwaiter().GetResult();
                    m_bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    End(response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
                }
                catch (Exception e) { End(e.InnerException != null ? e.InnerException.Message : e.Message); }
                return false;
            };
        }
    }
}
