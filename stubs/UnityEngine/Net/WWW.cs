// Stand-in for the engine: WWW and WWWForm, real HTTP (and file://) requests run in the background and polled by coroutines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>One request on a background task; its results are published by the volatile done flag.</summary>
    internal sealed class HttpJob
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        internal volatile bool done;
        internal volatile int received;
        internal long length = -1;
        internal byte[] data = new byte[0];
        internal string error;

        internal HttpJob(string url, string method, byte[] body, IEnumerable<KeyValuePair<string, string>> reqHeaders)
        {
            var hs = reqHeaders?.ToList() ?? new List<KeyValuePair<string, string>>();
            Task.Run(() => Run(url ?? "", method, body, hs));
        }

        /// <summary>Setting GAME_SERVER_URL (e.g. http://127.0.0.1:5080/) sends every http(s) request to that server, keeping the path and query.</summary>
        internal static string Target(string url)
        {
            // Unity's WWW reads no environment variable and sends every request where its URL
            // points. Here, when GAME_SERVER_URL is set, an absolute http or https URL keeps only
            // its path and query, which are appended to that value with its trailing slash
            // trimmed, so a path of /a?b=1 goes to that server's /a?b=1. A file URL, a relative
            // one or one that does not parse passes through unchanged.
            var s = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            return !string.IsNullOrEmpty(s) && Uri.TryCreate(url, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https")
                ? s.TrimEnd('/') + u.PathAndQuery : url;
        }

        async Task Run(string url, string method, byte[] body, List<KeyValuePair<string, string>> hs)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    var p = url.Substring(7);
                    if (!File.Exists(p)) p = Uri.UnescapeDataString(p);
                    if (!File.Exists(p)) { error = "Couldn't open file " + p; return; }
                    data = await File.ReadAllBytesAsync(p, cts.Token);
                    received = data.Length;
                    return;
                }
                using var msg = new HttpRequestMessage(new HttpMethod(method), Target(url));
                if (body != null) msg.Content = new ByteArrayContent(body);
                foreach (var h in hs)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    { msg.Content.Headers.Remove(h.Key); msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                using var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                length = resp.Content.Headers.ContentLength ?? -1;
                var ms = new MemoryStream();
                using (var s = await resp.Content.ReadAsStreamAsync(cts.Token))
                {
                    var buf = new byte[65536];
                    int n;
                    while ((n = await s.ReadAsync(buf, cts.Token)) > 0) { ms.Write(buf, 0, n); received += n; }
                }
                data = ms.ToArray();
                if ((int)resp.StatusCode >= 400) error = $"{(int)resp.StatusCode} {resp.ReasonPhrase}";
            }
            catch (OperationCanceledException) { error = "Request aborted"; }
            catch (HttpRequestException e) { error = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host"; }
            catch (Exception e) when (e is UriFormatException || e is InvalidOperationException || e is ArgumentException) { error = "Malformed URL: " + url; }
            catch (Exception e) { error = e.Message; }
            finally { done = true; }
        }

        internal float progress => done ? 1 : length > 0 ? Math.Min(received / (float)length, 0.99f) : 0;
        internal string text => done ? Decode(data) : "";
        internal static string Decode(byte[] b) => b == null ? "" : new UTF8Encoding(false).GetString(b).TrimStart('\uFEFF');
        internal void Abort() { if (!done) cts.Cancel(); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpJob job;
        Texture2D tex;
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var hs = new Dictionary<string, string>(headers ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            if (postData != null && !hs.ContainsKey("Content-Type")) hs["Content-Type"] = "application/x-www-form-urlencoded";
            job = new HttpJob(url, postData == null ? "GET" : "POST", postData, hs);
        }
        public string url { get; }
        public override bool keepWaiting => !job.done;
        public bool isDone => job.done;
        public float progress => job.progress;
        public int bytesDownloaded => job.received;
        public string error => job.done ? job.error : null;
        public string text => job.text;
        public byte[] bytes => job.done ? job.data : new byte[0];
        /// <summary>A texture from the downloaded image, made once.</summary>
        public Texture2D texture { get { if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); } return tex; } }
        public void LoadImageIntoTexture(Texture2D t) => t.LoadImage(bytes);
        public void Dispose() => job.Abort();
    }

    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();
        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public byte[] data => Encoding.UTF8.GetBytes(body.ToString());
        /// <summary>A new dictionary at every read, as the engine gives: what a caller adds to it is not sent.</summary>
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }
}
