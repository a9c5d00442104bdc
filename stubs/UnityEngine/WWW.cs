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
        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
        internal HttpContent Content() { return new FormUrlEncodedContent(fields); }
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
        public string error { get { return isDone ? err : null; } }
        public byte[] bytes { get { return isDone && result != null ? result : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public AudioClip audioClip { get { return AudioClip.FromWav(bytes, Path.GetFileNameWithoutExtension(url)); } }
        public AssetBundle assetBundle { get { return AssetBundle.LoadFromMemory(bytes); } }
        /// <summary>
        /// Does nothing, so a running request is not stopped; Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }
        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !isDone; }
        void IEnumerator.Reset() { }
    }
}
