// Stand-in for UnityEngine's WWW and Ping (Unity is not on this machine): real HTTP through HttpClient in the background; a ping is done at once.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// GET, or POST when postData is given. A coroutine yielding it waits until the answer is in.
    /// responseHeaders holds the response's headers plus "STATUS" (e.g. "HTTP/1.1 400 Bad Request"); it is empty when no response came.
    /// error is set when no response came or the status is not 2xx (e.g. "400 Bad Request").
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        // Requests reach the server one after the other, in the order the game made them.
        static Task queue = Task.CompletedTask;

        volatile bool done;
        byte[] data = new byte[0];
        string err;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string url { get; }
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            lock (client) queue = queue.ContinueWith(_ => Send(postData, headers)).Unwrap();
        }

        async Task Send(byte[] postData, Dictionary<string, string> requestHeaders)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                if (requestHeaders != null)
                    foreach (var h in requestHeaders)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            if (request.Content != null) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                        }
                        else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    foreach (var h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    headers["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    data = body;
                    if (!response.IsSuccessStatusCode) err = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                err = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            done = true;
        }

        public override bool keepWaiting => !done;
        public string error => done ? err : null;
        public string text => done ? System.Text.Encoding.UTF8.GetString(data) : "";
        public Dictionary<string, string> responseHeaders => done ? headers : new Dictionary<string, string>();
        /// <summary>No image decoding here: a blank texture.</summary>
        public Texture2D texture => new Texture2D(100, 100);
    }

    public sealed class Ping
    {
        // No ICMP here: done at once.
        public Ping(string address) { }
        public bool isDone => true;
        public void DestroyPing() { }
    }
}
