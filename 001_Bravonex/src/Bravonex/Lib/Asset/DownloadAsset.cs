/*
 * Fetches the bytes at a source URL into a local file through the shared download queue, then
 * builds an asset from that file with the given builder. Download calls back at once when the file
 * already exists. Load requires the file to exist, so Download must have finished first. Size
 * queries and destruction go straight to the builder.
 */
using UnityEngine;

using System;
using System.Security.Cryptography;

using Bravonex.Helper;
using System.IO;

namespace Bravonex.Lib.Asset {
    /// <summary>
    /// URLに存在する、Builder<T>で処理できるものをダウンロードして扱う  
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class DownloadAsset<T> : IAssetStorategy<T> where T : class {
        IAssetBuilder<T> builder;

        string url;
        string path;

        public DownloadAsset(IAssetBuilder<T> builder, Location loc) {
            this.builder = builder;
            this.url = loc.SourceURL;
            this.path = loc.LocalPath;
        }
        /// <summary>
        /// The cache keys its containers by this Id, so two instances with the same URL share one
        /// container.
        /// </summary>
        public string Id {
            get {
                return "DownloadAsset:" + this.url;
            }
        }

        /// <summary>
        /// ローカルに存在するか調べる
        /// </summary>
        public bool IsOnLocal {
            get {
                return FileUtils.Exists(path);
            }
        }

        public long LoadSize(T asset) {
            return builder.LoadSize(asset);
        }

        /// <summary>
        /// beforeLoading picks high priority over normal in the queue. dlitem.retry is left at 0,
        /// so the queue makes a single attempt before reporting an error.
        /// </summary>
        public void Download(bool beforeLoading, Action callback, Action onError) {
            // すでにDLしてたらcallbackをすぐに読んで話を合わせる
            if (IsOnLocal) {
                callback.Call();
                return;
            }
            // DL用のアイテムを作成
            var dlitem = new BravonexAssetDownloadQueue.Item();
            dlitem.url = this.url;
            dlitem.onFinish = (www) => {
                var data = www.bytes;
                // An empty response is not written and counts as a failed download.
                if (data.Length > 0) {
                    FileUtils.WriteAllBytes(path, data);
                    callback.Call();
                } else {
                    onError.Call();
                }
            };
            dlitem.onError = (String message) => {
                Debug.LogError("Download error:" + message + " on " + url);
                onError.Call();
            };
            BravonexAssetDownloadQueue.Instance.Add(beforeLoading ? BravonexAssetDownloadQueue.Priority.high : BravonexAssetDownloadQueue.Priority.normal, dlitem);
        }
        /// <summary>
        /// DLが終わっているか確認してからLoad
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="callback"></param>
        public void Load(AssetInstance<T> instance, Action<T> callback) {
            // Throws when the file is absent, so the caller must let Download complete before
            // loading.
            if (!IsOnLocal) {
                throw new Exception();
            }
            // The file read and the build are handed to the sub-thread queue, so the result
            // arrives through callback rather than as a return value.
            Thread.MainThreadQueue.Instance.AddToSubThread(() => {
                var bytes = FileUtils.ReadAllBytes(path);
                builder.Create(bytes, callback);
            });
        }

        /// <summary>
        /// Unloadのときはアセットを破棄するだけ
        /// </summary>
        /// <param name="asset"></param>
        public void Unload(T asset) {
            builder.Destroy(asset);
        }
    }
}
