// Stand-in for BestHTTP's HTTPRequest: sends with HttpClient to loopback hosts only; a coroutine that ends when the answer is in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
    public class HTTPRequest : IEnumerator
    {
        // No proxy and no redirects, so a request can never leave the loopback host it was sent to.
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false })
        {
            Timeout = TimeSpan.FromSeconds(30),
        };

        private readonly HTTPMethods method;
        private readonly OnRequestFinishedDelegate callback;
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private Task<string> sending;
        private bool finished;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback = null)
        {
            Uri = uri;
            method = methodType;
            this.callback = callback;
        }

        public Uri Uri { get; }

        /// <summary>Redirects are not followed, so the current address is always the requested one.</summary>
        public Uri CurrentUri { get { return Uri; } }

        /// <summary>Kept as set; the stand-in reaches only plain-HTTP loopback servers (https addresses go out as http).</summary>
        public bool UseAlternateSSL { get; set; }

        /// <summary>Null until the request has ended; set when it failed or was refused (non-loopback host).</summary>
        public HTTPResponse Response { get; private set; }

        public Exception Exception { get; private set; }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public HTTPRequest Send()
        {
            if (sending != null || finished)
                return this;
            if (!Uri.IsLoopback)
            {
                Exception = new Exception("Request to " + Uri.Host + " not sent: only loopback hosts are reachable");
                Finish();
                return this;
            }
            // The loopback stand-in server has no TLS: an https address on it is sent as plain http.
            Uri target = Uri.Scheme == Uri.UriSchemeHttps ? new UriBuilder(Uri) { Scheme = Uri.UriSchemeHttp }.Uri : Uri;
            HttpRequestMessage message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, target);
            if (method == HTTPMethods.Post)
                message.Content = new FormUrlEncodedContent(fields);
            sending = SendAsync(message);
            return this;
        }

        private static async Task<string> SendAsync(HttpRequestMessage message)
        {
            using (HttpResponseMessage answer = await client.SendAsync(message).ConfigureAwait(false))
                return await answer.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        /// <summary>Polled by the coroutine runner on the main thread: true while the answer is not in.</summary>
        public bool MoveNext()
        {
            if (!finished && sending != null && sending.IsCompleted)
            {
                if (sending.IsCompletedSuccessfully)
                    Response = new HTTPResponse(sending.Result);
                else
                    Exception = sending.Exception != null ? sending.Exception.GetBaseException() : new TimeoutException("Request to " + Uri + " timed out");
                Finish();
            }
            return !finished;
        }

        private void Finish()
        {
            finished = true;
            if (callback != null)
                callback(this, Response);
        }

        public object Current { get { return null; } }

        public void Reset()
        {
            throw new NotSupportedException();
        }
    }
}
