// Stands in for Unity's web access: WWWForm, WWW, UnityEngine.Networking.UnityWebRequest and its
// download handlers. Real HTTP (or a file:// read) off the main thread; completion seen on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }

    public class WWW
    {
        internal Action completed;
        public string url { get; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        byte[] bytes = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Http.Send(url, form, 0, (status, body, err) =>
            {
                bytes = body ?? new byte[0];
                error = err ?? (status >= 400 ? status + " " + (System.Net.HttpStatusCode)status : null);
                isDone = true;
                completed?.Invoke();
            });
        }
    }

    // One shared HttpClient; each request counts in PlayerLoop.PendingRequests until its completion is queued.
    internal static class Http
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        internal static void Send(string url, WWWForm form, int timeoutSeconds, Action<long, byte[], string> done)
        {
            PlayerLoop.RequestStarted();
            Task.Run(async () =>
            {
                long status = 0;
                byte[] body = null;
                string error = null;
                try
                {
                    if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    {
                        body = File.ReadAllBytes(new Uri(url).LocalPath);
                        status = 200;
                    }
                    else
                    {
                        using var cts = new CancellationTokenSource();
                        if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                        using var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                        if (form != null)
                        {
                            request.Content = new ByteArrayContent(form.data);
                            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                        }
                        using HttpResponseMessage response = await client.SendAsync(request, cts.Token);
                        status = (long)response.StatusCode;
                        body = await response.Content.ReadAsByteArrayAsync(cts.Token);
                    }
                }
                catch (OperationCanceledException) { error = "Request timeout"; }
                catch (Exception e) { error = "Cannot connect to destination host: " + e.Message; }
                PlayerLoop.RequestEnded(() => done(status, body, error));
            });
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        readonly WWWForm form;
        public string url { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url) { this.url = url; }
        /// <summary>
        /// Get and Post attach a plain DownloadHandler here, whereas Unity attaches a
        /// DownloadHandlerBuffer.
        /// </summary>
        UnityWebRequest(string url, WWWForm form) : this(url) { this.form = form; downloadHandler = new DownloadHandler(); }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, null);
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Http.Send(url, form, timeout, (status, body, err) =>
            {
                isNetworkError = err != null;
                error = err ?? (status >= 400 ? "HTTP/1.1 " + status + " " + (System.Net.HttpStatusCode)status : null);
                if (body != null) downloadHandler?.Receive(body);
                op.isDone = true;
            });
            return op;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        internal byte[] data;
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] body) => data = body;
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// readable is ignored in this stub, whereas in Unity it decides whether the loaded
        /// texture's pixels can be read from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture { get; private set; }
        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            texture = new Texture2D(8, 8);
            texture.LoadImage(body);
        }
    }
}
