/*
 * Registry that owns one container per asset Id and tracks the total size of the loaded
 * containers. New containers get the component's frame counter as their clock and report loads and
 * unloads back, which keeps loadedContainers and loadSize current. Each frame, Update records the
 * frame number and periodically forces garbage collection. It also runs Sweep to unload least
 * recently used assets when the total exceeds capacity, and sets Waiting when a load has been
 * pending too long. The component creates itself on first access to Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Bravonex.Lib.Asset;

/// <summary>
/// Container<T>を束ねる人
/// </summary>
public class BravonexAssetCache : MonoBehaviour {
    private int frameCount;
    private long capacity;

    public int sweepInterval = 60;

    /// <summary>
    /// Sum of LoadSize over loadedContainers, in bytes. It is recomputed on each load or unload
    /// notice and compared with capacity by Sweep.
    /// </summary>
    private long loadSize;
    private bool waiting;

    private Dictionary<string, IAssetContainer> containers;
    private Dictionary<string, IAssetContainer> loadedContainers;

    void Awake() {
        this.frameCount = 0;
        this.Capacity = 100; // 100MB
        this.TooMuchFramesForLoading = 60;
        this.loadSize = 0;
        this.waiting = false;

        this.containers = new Dictionary<string, IAssetContainer>();
        this.loadedContainers = new Dictionary<string, IAssetContainer>();
    }

    /// <summary>
    /// キャッシュのキャパシティ
    /// </summary>
    public int Capacity { // MB
        get {
            return (int)(capacity >> 20);
        }
        set {
            // Stores megabytes as bytes: 100 becomes 100 << 20 = 104857600. The getter shifts back
            // and drops any remainder.
            this.capacity = ((long)value) << 20; //1048576 =  1M;
        }
    }
    /// <summary>
    /// 数フレーム以上読み込みが終わらないとWaiting状態になるか
    /// 0フレームで*Async命令を呼ぶことがちょくちょくあるので、それが読み終わるまで待つための処置
    /// </summary>
    public int TooMuchFramesForLoading { get; set; }


    public int FrameCount() {
        return this.frameCount;
    }
    public bool Waiting {
        get {
            return this.waiting;
        }
    }

    /// <summary>
    /// 生成します
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public AssetFactory CreateFactoryById(string id) {
        var container = this.GetById(id);
        return new AssetFactory(container);
    }
    public AssetFactory<T> CreateFactoryById<T>(string id) where T : class {
        // The cast throws if the registered container holds another asset type, and an unknown id
        // throws in GetById.
        var container = (AssetContainer<T>)this.GetById(id);
        return new AssetFactory<T>(container);
    }
    public AssetFactory<T> CreateFactoryByStorategy<T>(IAssetStorategy<T> storategy) where T : class {
        IAssetContainer container;
        // An existing container with this Id is reused, so equal strategy Ids share one cached
        // asset. A type mismatch throws, naming the container's type and Id.
        if (containers.TryGetValue(storategy.Id, out container)) {
            var c = container as AssetContainer<T>;
            if (c == null) {
                throw new InvalidCastException("Invalid cast from " + container.GetType().ToString() + " on " + container.Id);
            }
            return new AssetFactory<T>(c);
        } else {
            // FrameCount is passed as a method group, not as a value.
            var _container = new AssetContainer<T>(storategy, FrameCount);
            _container.NotifyLoad = () => { NotifyLoad(_container.Id); };
            _container.NotifyUnload = () => { NotifyUnload(_container.Id); };
            containers.Add(storategy.Id, _container);  

            return new AssetFactory<T>(_container);
        }
    }

    /// <summary>
    /// Both Ids must already be registered, or a bare Exception is thrown. Relating the same pair
    /// twice throws from Dictionary.Add.
    /// </summary>
    public void RelateDependency(string parent, string child) {
        IAssetContainer parentContainer;
        if (!containers.TryGetValue(parent, out parentContainer)) {
            throw new Exception();
        }
        IAssetContainer childContainer;
        if (!containers.TryGetValue(child, out childContainer)) {
            throw new Exception();
        }
        parentContainer.Children.Add(child, childContainer);
        childContainer.Parents.Add(parent, parentContainer);
    }
    /// <summary>
    /// Unloadする対象を決める
    /// </summary>
    public void Sweep() {
        // Nothing is unloaded while the total fits.
        if (loadSize <= capacity) {
            return;
        }

        var usedSize = loadedContainers.Values.Where(c => c.IsInUse).Select(c => c.LoadSize).Sum();
        // When the in-use containers alone exceed capacity, freeing cannot meet the limit. So
        // every unused container is offered for destruction and the ordered pass is skipped.
        if (usedSize > capacity) {
            foreach (var container in loadedContainers.Values.Where(c => !c.IsInUse).ToArray()) {
                container.DestroyIfNoReference();
            }
            return;
        }

        // Otherwise, unused containers are tried from the oldest RecentlyUsedAt first, stopping
        // once loadSize fits. loadSize changes only through NotifyUnload, so the early stop
        // depends on destruction reporting back.
        var containerList = loadedContainers.Values.Where(c => !c.IsInUse).OrderBy(c => c.RecentlyUsedAt).ToList();
        foreach (var container in containerList) {
            container.DestroyIfNoReference();
            if (loadSize <= capacity) {
                break;
            }
        }
    }
    #region callback
    IAssetContainer GetById(string id) {
        IAssetContainer c;
        if (!containers.TryGetValue(id, out c)) {
            throw new System.Exception("No such asset id:" + id);
        }
        return c;
    }

    // Containerからの通知 ロードアンロードを管理してる
    void NotifyLoad(string id) {
        // A repeated load notice is ignored, so each container is counted once.
        if (loadedContainers.ContainsKey(id)) {
            return;
        }
        IAssetContainer c;
        if (!containers.TryGetValue(id, out c)) {
            throw new Exception();
        }

        loadedContainers.Add(id, c);
        // The total is recomputed from all loaded containers rather than adjusted, so it reflects
        // each one's current LoadSize.
        loadSize = loadedContainers.Values.Select((x) => x.LoadSize).Sum();
    }
    void NotifyUnload(string id) {
        loadedContainers.Remove(id);

        loadSize = loadedContainers.Values.Select((c) => c.LoadSize).Sum();

    }
    #endregion

    void Start() {
        BravonexThreadTrigger.Create();
    }

	void Update () {
        this.frameCount = UnityEngine.Time.frameCount;

        //ガベジコレクトするぞ
        if (frameCount % sweepInterval == 0) {
            System.GC.Collect();
        }

        // 読み込まれたファイルの監査
        if (frameCount % this.sweepInterval == (int)(this.sweepInterval / 8f)) {
            this.Sweep();
        }
        //読み込み中のまま一定時間経過したものがあればWaitingと判断する
        if (frameCount % 16 == 0) {
            // Checked every 16 frames. Waiting becomes true when any container still loading
            // started more than TooMuchFramesForLoading frames ago; at frame 160 with the default
            // 60, that means one started before frame 100.
            var loading = containers.Values.Where(c => c.IsLoading && c.FirstLoadingAt < frameCount - this.TooMuchFramesForLoading);
            this.waiting = loading.Count() > 0;
        }
    }
    void OnDestroy() {
        // On teardown, every registered container is destroyed regardless of references.
        foreach (var container in this.containers.Values) {
            container.DestroyForce();
        }
    }

    #region Singleton
    private static BravonexAssetCache _instance = null;
    public static BravonexAssetCache Instance {
        get {
            if (_instance == null) {
                GameObject obj = new GameObject(typeof(BravonexAssetCache).Name);
                _instance = obj.AddComponent<BravonexAssetCache>();
            }
            return _instance;
        }
    }
    #endregion Singleton
}
