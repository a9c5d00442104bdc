/*
 * Serves an asset from a file that is already on disk. It uses the same strategy contract as a
 * downloaded asset, so the cache can treat both alike.
 */
using System;

using Bravonex.Helper;

namespace Bravonex.Lib.Asset {
    /// <summary>
    /// ローカルにあるものを扱う
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class LocalAsset<T> : IAssetStorategy<T> where T : class {
        IAssetBuilder<T> builder;
        string path;

        public LocalAsset(IAssetBuilder<T> builder, string path) {
            this.builder = builder;
            this.path = path;
        }

        public string Id {
            get {
                return "LocalAsset:" + this.path;
            }
        }

        /// <summary>
        /// たいてい真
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
        /// Nothing is fetched here. The call only checks the file and invokes callback
        /// synchronously, and it throws with the path when the file is missing, so onError is never
        /// used.
        /// </summary>
        public void Download(bool beforeLoading, Action callback, Action onError) {
            if (!IsOnLocal) {
                throw new Exception("No such file:" + path);
            }
            callback.Call();
        }
        public void Load(AssetInstance<T> instance, Action<T> callback) {
            if (!IsOnLocal) {
                throw new Exception();
            }
            // Same read-and-build hand-off as a downloaded asset, with the builder delivering the
            // result.
            Thread.MainThreadQueue.Instance.AddToSubThread(() => {
                var bytes = FileUtils.ReadAllBytes(path);
                builder.Create(bytes, callback);
            });
        }
        public void Unload(T asset) {
            builder.Destroy(asset);
        }
    }
}
