/*
 * Runs URL downloads through a priority queue with a cap on simultaneous requests. Add files an
 * item under its priority. Update starts at most one queued item per frame while fewer than
 * DownloadSize are active. Run performs the request as a coroutine and retries on error before
 * reporting through the item's callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bravonex.Helper;

public class BravonexAssetDownloadQueue : MonoBehaviour {
    /// <summary>
    /// Lower numbers sort first in the SortedDictionary, so veryHigh is dequeued before all others.
    /// </summary>
    public enum Priority {
        veryHigh=0,
        high=1,
        normal=2,
        low=3,
        veryLow=4
    }
    public class Item {
        /// <summary>
        /// Number of extra attempts after a failure; 0 means a single try.
        /// </summary>
        public int retry;
        public string url;
        public System.Action<UnityEngine.WWW> onFinish;
        public System.Action<string> onError;
    }
    private const int downloadSizeDefault = 3;
    private int downloadSize = downloadSizeDefault;
    public int DownloadSize {
        get {
            return downloadSize;
        }
        set {
            this.downloadSize = value;
        }
    }
    /// <summary>
    /// Active downloads keyed by URL. Its count is what DownloadSize limits.
    /// </summary>
    private Dictionary<string, Item> downloading;
    private SortedDictionary<Priority, List<Item>> prQueue;
   
    public void Add(Item item) {
        this.Add(Priority.normal, item);
    }
    public void Add(Priority priority, Item item) {
        List<Item> list = null;
        if (!prQueue.TryGetValue(priority, out list)) {
            list = new List<Item>();
            prQueue.Add(priority, list);
        }
        list.Add(item);
    }
    private IEnumerator Run(Item item) {

        // Items with the same URL share one entry, and the first of them to finish removes it.
        if (!this.downloading.ContainsKey(item.url)) {
            this.downloading.Add(item.url, item);
        }
        var www = new UnityEngine.WWW(item.url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)){
            // The failed request is released before a retry or the error report.
            var error = www.error;
            www.Dispose();
            // The count is decremented before the test. With retry 2 the request runs three times,
            // and the third failure reports the error; each retry runs as a nested coroutine.
            if (--item.retry >= 0) {
                yield return this.Run(item);
            } else {
                this.downloading.Remove(item.url);
                item.onError.Call(error);
            }
        } else {
            this.downloading.Remove(item.url);
            item.onFinish.Call(www);
        }
    }
	// Use this for initialization
    void Awake() {
        this.downloading = new Dictionary<string, Item>();
        this.prQueue = new SortedDictionary<Priority, List<Item>>();
    }
	
	// Update is called once per frame
	void Update () {
        if (downloading.Count < this.downloadSize && prQueue.Count > 0) {
            // The first entry is the highest priority present, and within it items leave in the
            // order they were added. An emptied list is dropped so that prQueue.Count stays zero
            // when nothing is waiting.
            var qKvp = prQueue.First();
            var queue = qKvp.Value;
            var item = queue.First();
            if (queue.Count==1){//全てのキューのQueueかいたから
                prQueue.Remove(qKvp.Key);
            }else{
                queue.RemoveAt(0);
            }
            this.StartCoroutine(this.Run(item));
        }
	}

    #region Singleton
    private static BravonexAssetDownloadQueue _instance = null;
    void OnDestroy() {
        // Clearing the reference lets Instance build a fresh component after this one is
        // destroyed.
        _instance = null;
    }
    public static BravonexAssetDownloadQueue Instance {
        get {
            if (_instance == null) {
                GameObject obj = new GameObject(typeof(BravonexAssetDownloadQueue).Name);
                _instance = obj.AddComponent<BravonexAssetDownloadQueue>();
            }
            return _instance;
        }
    }
    #endregion Singleton

}
