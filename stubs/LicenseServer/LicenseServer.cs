// Stand-in for the vendor's licence and account server: an HTTP server on 127.0.0.1 that refuses every request.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace LicenseServerStandIn
{
    public class LicenseServer : IDisposable
    {
        /// <summary>
        /// The app reads any code it has no special text for as a plain refusal; 100 is none of the codes it
        /// treats apart (103, 104, 108, 123, 342, 345, 522, 775-777, 923).
        /// </summary>
        public const int RefusalCode = 100;

        private const string Refusal =
            "<Errors><Error><Code>100</Code><Message>Request refused: not authorised</Message></Error></Errors>";

        private readonly HttpListener listener = new HttpListener();

        public int Port { get; private set; }

        /// <summary>The server's base address, e.g. "http://127.0.0.1:5123/".</summary>
        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>Starts the server on a free port of 127.0.0.1.</summary>
        public static LicenseServer Start()
        {
            LicenseServer server = new LicenseServer();
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            server.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server.listener.Prefixes.Add(server.Url);
            server.listener.Start();
            server.listener.BeginGetContext(server.OnRequest, null);
            return server;
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            Console.WriteLine("Licence server stand-in refused " + context.Request.HttpMethod + " "
                              + context.Request.Url.PathAndQuery + Method(body));
            byte[] answer = Encoding.UTF8.GetBytes(Refusal);
            context.Response.StatusCode = 200; // the app reads the error XML only from a successful transfer
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        /// <summary>The "method" form field (login, getuser, ...) of a url-encoded or multipart body, if any.</summary>
        private static string Method(string body)
        {
            Match match = Regex.Match(body, "(?:^|&)method=([^&]*)|name=\"?method\"?[^\\r\\n]*\\r\\n(?:[^\\r\\n]+\\r\\n)*\\r\\n([^\\r\\n]*)");
            if (!match.Success)
                return string.Empty;
            return " (method " + WebUtility.UrlDecode(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value) + ")";
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }
    }
}
