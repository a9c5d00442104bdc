// Part of the Unity engine stand-in: WWW and WWWForm, real HTTP GET/POST and file:// reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
        public void AddField(string name, int value) { AddField(name, value.ToString()); }
        public void AddBinaryData(string name, byte[] contents) { AddBinaryData(name, contents, name + ".dat", "application/octet-stream"); }
        public void AddBinaryData(string name, byte[] contents, string fileName) { AddBinaryData(name, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string name, byte[] contents, string fileName, string mimeType) { files.Add(Tuple.Create(name, contents, fileName, mimeType)); }
        public Dictionary<string, string> headers { get { return new Dictionary<string, string>(); } }
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); } }
        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var m = new MultipartFormDataContent();
            foreach (var f in fields) m.Add(new StringContent(f.Value), f.Key);
            foreach (var f in files) m.Add(new ByteArrayContent(f.Item2), f.Item1, f.Item3);
            return m;
        }
    }

    public class WWW : IDisposable, IEnumerator
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        byte[] result;
        string err;
        public string url { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            task = Run(() => form == null ? client.GetAsync(url) : client.PostAsync(url, form.Content()));
        }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            task = Run(() =>
            {
                if (postData == null) return client.GetAsync(url);
                var c = new ByteArrayContent(postData);
                c.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                return client.PostAsync(url, c);
            });
        }

        Task Run(Func<Task<HttpResponseMessage>> send)
        {
            if (url.StartsWith("file://"))
            {
                var path = Uri.UnescapeDataString(url.Substring(7));
                try { result = File.ReadAllBytes(path); } catch (Exception e) { err = e.Message; }
                return Task.CompletedTask;
            }
            return Task.Run(async () =>
            {
                try
                {
                    var r = await send();
                    foreach (var h in r.Headers.Concat(r.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    result = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { err = e.InnerException != null ? e.InnerException.Message : e.Message; }
            });
        }

        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1 : 0; } }
        public float uploadProgress { get { return isDone ? 1 : 0; } }
        public string error { get { return isDone ? err : null; } }
        public byte[] bytes { get { return isDone && result != null ? result : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public Texture2D textureNonReadable { get { return texture; } }
        public void LoadImageIntoTexture(Texture2D t) { t.LoadImage(bytes); }
        public AudioClip audioClip { get { return AudioClip.FromWav(bytes, Path.GetFileNameWithoutExtension(url)); } }
        public AudioClip GetAudioClip(bool threeD) { return audioClip; }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return audioClip; }
        public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(bytes); } }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public void Dispose() { }
        /// <summary>Blocks until the request ends (for callers outside the frame loop).</summary>
        public void Wait() { task.Wait(); }
        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !isDone; }
        void IEnumerator.Reset() { }
    }
}
