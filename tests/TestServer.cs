// A server of the test's own on 127.0.0.1 that AppConfig talks to while it lives: the answers a test gives
// in place of the account server (the licence server stand-in refuses every request).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

sealed class TestServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly AppConfig config;
    readonly string before;

    public TestServer(AppConfig config, Func<string, string> answer)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Serve(answer);
        this.config = config;
        before = config.licenseApiURL;
        config.licenseApiURL = "127.0.0.1:" + port;
    }

    async void Serve(Func<string, string> answer)
    {
        try
        {
            while (true)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] bytes = Encoding.UTF8.GetBytes(answer(context.Request.Url.PathAndQuery + " " + body));
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
        catch (Exception) { }
    }

    public void Dispose()
    {
        config.licenseApiURL = before;
        listener.Close();
    }
}
