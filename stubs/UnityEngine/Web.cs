// Stand-in for UnityEngine.Networking and WWW: each request goes to the in-process server registered
// for the URL's host (stubs/Servers). An unknown host, or the network turned off, fails as a network
// error.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>What a stand-in server receives.</summary>
    public class WebRequest
    {
        public string Method, Url, Host, Path, Query;
        public byte[] Body;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public string BodyText { get { return Body == null ? "" : Encoding.UTF8.GetString(Body); } }
    }
    /// <summary>What a stand-in server answers.</summary>
    public class WebResponse
    {
        public long Status = 200;
        public byte[] Body = new byte[0];
        public static WebResponse Text(string text, long status = 200) { return new WebResponse { Status = status, Body = Encoding.UTF8.GetBytes(text ?? "") }; }
    }

    public static class Web
    {
        private static readonly Dictionary<string, Func<WebRequest, WebResponse>> servers = new Dictionary<string, Func<WebRequest, WebResponse>>(StringComparer.OrdinalIgnoreCase);
        static Web() { global::Servers.WebServers.RegisterAll(); }
        private static readonly List<Action> pending = new List<Action>();
        public static void Register(string host, Func<WebRequest, WebResponse> server) { servers[host] = server; }

        /// <summary>Answers a request; null is a network error.</summary>
        internal static WebResponse Handle(WebRequest req)
        {
            Uri uri;
            if (!Application.NetworkAvailable || !Uri.TryCreate(req.Url, UriKind.Absolute, out uri)) return null;
            req.Host = uri.Host; req.Path = uri.AbsolutePath; req.Query = uri.Query.TrimStart('?');
            Func<WebRequest, WebResponse> server;
            if (uri.IsFile) return System.IO.File.Exists(uri.LocalPath) ? new WebResponse { Body = System.IO.File.ReadAllBytes(uri.LocalPath) } : WebResponse.Text("", 404);
            if (!servers.TryGetValue(uri.Host, out server)) return null;
            try { return server(req); }
            catch (Exception ex) { Debug.LogException(ex); return WebResponse.Text(ex.Message, 500); }
        }
        internal static void Enqueue(Action a) { pending.Add(a); }
        internal static void Pump() { foreach (Action a in pending.ToArray()) { pending.Remove(a); a(); } }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private WebResponse response;
        private bool done;
        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form.data) { }
        public WWW(string url, byte[] post)
        {
            this.url = url;
            var req = new WebRequest { Method = post == null ? "GET" : "POST", Url = url, Body = post };
            Web.Enqueue(() => { response = Web.Handle(req); done = true; });
        }
        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public override bool keepWaiting { get { return !done; } }
        public string error { get { return !done ? null : response == null ? "Cannot resolve destination host" : response.Status >= 400 ? response.Status + " Error" : null; } }
        public byte[] bytes { get { return response != null ? response.Body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { var t = new Texture2D(4, 4); t.LoadImage(bytes); return t; } }
        public void LoadImageIntoTexture(Texture2D t) { t.LoadImage(bytes); }
        public void Dispose() { }
    }
    public class WWWForm
    {
        private readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string k, string v) { fields[k] = v; }
        public void AddField(string k, int v) { fields[k] = v.ToString(); }
        public byte[] data
        {
            get
            {
                var parts = new List<string>();
                foreach (var kv in fields) parts.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler { public byte[] data; public string contentType; }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] d) { data = d; } }
    public class DownloadHandler
    {
        internal byte[] body = new byte[0];
        public byte[] data { get { return body; } }
        public string text { get { return Encoding.UTF8.GetString(body); } }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }
    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get { var t = new Texture2D(4, 4); t.LoadImage(body); return t; } }
        public static Texture2D GetContent(UnityWebRequest r) { return ((DownloadHandlerTexture)r.downloadHandler).texture; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { public UnityWebRequest webRequest { get; internal set; } }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT";
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url { get; set; }
        public string method { get; set; } = "GET";
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// Stored but never applied; Unity aborts the request after that many seconds.
        /// </summary>
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public string error { get; private set; }
        /// <summary>
        /// Jumps from 0 to 1 when the request completes; Unity reports partial progress while data
        /// arrives.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1 : 0; } }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler d, UploadHandler u) { this.url = url; this.method = method; downloadHandler = d; uploadHandler = u; }
        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, "GET", new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Post(string url, string data) { return new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(data ?? ""))); }
        public static UnityWebRequest Post(string url, WWWForm form) { return new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data)); }
        public static UnityWebRequest Put(string url, string data) { return new UnityWebRequest(url, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(data ?? ""))); }
        public static UnityWebRequest Delete(string url) { return new UnityWebRequest(url, "DELETE"); }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public void SetRequestHeader(string k, string v) { headers[k] = v; }
        /// <summary>
        /// Always null in this stub; Unity returns the named header of the response.
        /// </summary>
        public string GetResponseHeader(string k) { return null; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            var req = new WebRequest { Method = method, Url = url, Body = uploadHandler != null ? uploadHandler.data : null, Headers = new Dictionary<string, string>(headers) };
            // Nothing is sent until Web.Pump runs the queued action, and the whole answer then
            // arrives in one step; Unity transfers in the background across frames.
            Web.Enqueue(() =>
            {
                WebResponse res = Web.Handle(req);
                if (res == null) { isNetworkError = true; error = "Cannot resolve destination host"; }
                else
                {
                    responseCode = res.Status;
                    if (downloadHandler == null) downloadHandler = new DownloadHandlerBuffer();
                    downloadHandler.body = res.Body;
                    if (res.Status >= 400) error = "HTTP/1.1 " + res.Status;
                }
                isDone = true; op.isDone = true; op.progress = 1;
            });
            return op;
        }
        public AsyncOperation Send() { return SendWebRequest(); }
        /// <summary>
        /// Empty here, so the queued request still completes; Unity cancels the request.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }
}
