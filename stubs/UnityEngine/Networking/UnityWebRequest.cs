// Stands in for the engine's UnityWebRequest: real HTTP through HttpClient. A host listed in HostMap goes to the
// mapped base URL (path and query kept), and any other outside host to the one mapped as "*", if any; a host neither
// mapped nor loopback fails at once as with no network
// ("Cannot resolve destination host"). SendWebRequest completes before it returns, so isDone is true on the
// first poll.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        // host (or "*": any host off this machine) -> base URL, e.g. "*" -> "http://127.0.0.1:5123"
        public static Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public const string kHttpVerbGET = "GET";

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = true })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        bool sent;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }                       // seconds; 0 = the default (30 s here)
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be changed");
            sent = true;
            Perform();
            isDone = true;
            op.Complete();
            return op;
        }

        void Fail(string message) { isNetworkError = true; error = message; }

        void Perform()
        {
            Uri target;
            if (!Uri.TryCreate(url, UriKind.Absolute, out target)) { Fail("Malformed URL"); return; }
            if (HostMap.TryGetValue(target.Host, out var baseUrl) || (!target.IsLoopback && HostMap.TryGetValue("*", out baseUrl)))
            {
                var b = new Uri(baseUrl.TrimEnd('/') + "/");
                target = new Uri(b, target.PathAndQuery.TrimStart('/'));
            }
            else if (!target.IsLoopback)
            {
                Fail("Cannot resolve destination host");
                return;
            }

            try
            {
                using (var req = new HttpRequestMessage(new HttpMethod(method), target))
                {
                    if (uploadHandler != null && uploadHandler.data != null)
                    {
                        req.Content = new ByteArrayContent(uploadHandler.data);
                        if (uploadHandler.contentType != null)
                            req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                    foreach (var kv in headers)
                    {
                        if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(kv.Key);
                            req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                    }
                    // The engine applies no timeout when timeout is 0. This stub stops such a
                    // request after 30 seconds and reports it as the network error "Request
                    // timeout".
                    using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30)))
                    using (var resp = client.Send(req, HttpCompletionOption.ResponseContentRead, cts.Token))
                    {
                        responseCode = (long)resp.StatusCode;
                        responseHeaders = new Dictionary<string, string>();
                        foreach (var h in resp.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                        foreach (var h in resp.Content.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                        byte[] body;
                        using (var s = resp.Content.ReadAsStream(cts.Token))
                        using (var ms = new MemoryStream()) { s.CopyTo(ms); body = ms.ToArray(); }
                        downloadHandler?.Receive(body);
                        if (responseCode >= 400)
                        {
                            isHttpError = true;
                            error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                        }
                    }
                }
            }
            catch (OperationCanceledException) { Fail("Request timeout"); }
            catch (HttpRequestException e)
            {
                Fail(e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : e.Message);
            }
            catch (Exception e) { Fail(e.Message); }
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public string text { get { return received == null ? null : Encoding.UTF8.GetString(received); } }
        internal virtual void Receive(byte[] body) { received = body; }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }
}
