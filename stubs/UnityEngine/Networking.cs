// Stand-in for UnityEngine.Networking (UnityWebRequest) and UnityEngine.WWW: requests go through the framework's HttpClient
// on a worker task; the game polls isDone / yields the operation, and reads text, bytes and the error it met.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal static class Http
    {
        internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        // Host -> the address that serves it instead (EngineHost.RedirectWebHost).
        internal static readonly Dictionary<string, string> Redirects = new Dictionary<string, string>();

        internal static string Map(string url)
        {
            Uri uri;
            string to;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) && Redirects.TryGetValue(uri.Host, out to) ? to + uri.PathAndQuery : url;
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal volatile byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        internal override bool IsDone() => webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE", kHttpVerbHEAD = "HEAD";

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        volatile bool m_Done;
        volatile string m_Error;
        Task m_Task;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone => m_Done;
        public string error => m_Error;
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public bool isError => isNetworkError || isHttpError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Task == null) m_Task = Task.Run(RunAsync);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        public void Dispose() { }

        async Task RunAsync()
        {
            try
            {
                using (var msg = new HttpRequestMessage(new HttpMethod(method), Http.Map(url)))
                {
                    string contentType = null;
                    foreach (var h in m_Headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    if (uploadHandler?.data != null)
                    {
                        msg.Content = new ByteArrayContent(uploadHandler.data);
                        string ct = contentType ?? uploadHandler.contentType;
                        if (ct != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                    }
                    using (var response = await Http.Client.SendAsync(msg).ConfigureAwait(false))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (downloadHandler != null) { downloadHandler.m_Data = body; downloadHandler.isDone = true; }
                        if (response.IsSuccessStatusCode) result = Result.Success;
                        else { result = Result.ProtocolError; m_Error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase; }
                    }
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                m_Error = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
            }
            finally { m_Done = true; }
        }
    }
}

namespace UnityEngine
{
    // Downloads at once on construction; yield it in a coroutine or poll isDone.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest m_Request;

        public WWW(string url)
        {
            this.url = url;
            m_Request = Networking.UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public string url { get; }
        public bool isDone => m_Request.isDone;
        public override bool keepWaiting => !m_Request.isDone;
        public string error => m_Request.isDone ? m_Request.error : null;
        public byte[] bytes => m_Request.downloadHandler.data ?? new byte[0];
        public string text => m_Request.downloadHandler.text ?? "";
        public float progress => m_Request.isDone ? 1f : 0f;
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
        public void Dispose() { }
    }
}
