// Engine stand-in (written from the game's calls): UnityEngine.WWW and WWWForm. A WWW does its
// request for real (System.Net.Http; file:// URLs read the file) and completes on the frame loop,
// so isDone turns true between frames and a coroutine that yields it goes on once it is done.
// Every URL goes through StandIns.HostSetting (MMAF_HOST); a redirected request names the
// original host in its Host header.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using StandIns;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true });

        byte[] m_Bytes = new byte[0];
        string m_Error;
        volatile bool m_IsDone;
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            System.Threading.Tasks.Task.Run(() => Fetch(url, postData, headers));
        }

        public string url { get; }

        public bool isDone => m_IsDone;

        /// <summary>
        /// Jumps from 0 to 1 on completion, whereas Unity reports the fraction downloaded so far.
        /// </summary>
        public float progress => m_IsDone ? 1f : 0f;

        public string error => m_IsDone ? m_Error : null;

        public byte[] bytes => m_IsDone ? m_Bytes : new byte[0];

        public string text => m_IsDone ? Encoding.UTF8.GetString(m_Bytes) : "";

        /// <summary>A blank texture of the downloaded image's size (PNG), else of 8 by 8, as the engine gives for data it cannot read; pixels are not decoded.</summary>
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G';
                int w = png ? (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19] : 8;
                int h = png ? (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23] : 8;
                return new Texture2D(w, h) { name = url };
            }
        }

        /// <summary>
        /// Stored but never read here, so it changes nothing, unlike in Unity.
        /// </summary>
        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

        public override bool keepWaiting => !m_IsDone;

        /// <summary>
        /// Ignores version and caches nothing, so it starts a plain download every time; Unity
        /// keeps downloaded asset bundles in a cache keyed by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        /// <summary>
        /// Does nothing here, so the request runs on and still completes; Unity's Dispose aborts
        /// the download and frees its data.
        /// </summary>
        public void Dispose() { }

        async System.Threading.Tasks.Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            byte[] body = new byte[0];
            string error = null;
            var responseHeaders = new Dictionary<string, string>();
            try
            {
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    // As the engine does, file:///path and file:////path name the same file.
                    string path = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
                    body = File.ReadAllBytes(Path.IsPathRooted(path) ? path : "/" + path);
                }
                else
                {
                    Uri target = HostSetting.Resolve(url, out string originalHost);
                    var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                    if (target.Host != originalHost) request.Headers.Host = originalHost;
                    if (postData != null) request.Content = new ByteArrayContent(postData);
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(h.Key);
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                        }
                    }
                    using (HttpResponseMessage response = await s_Client.SendAsync(request))
                    {
                        body = await response.Content.ReadAsByteArrayAsync();
                        foreach (var h in response.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        foreach (var h in response.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        if ((int)response.StatusCode >= 400) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
            EngineLoop.Post(() =>
            {
                m_Bytes = body;
                m_Error = error;
                m_ResponseHeaders = responseHeaders;
                m_IsDone = true;
            });
        }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        /// <summary>The fields, url-encoded: name=value&amp;name=value.</summary>
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
