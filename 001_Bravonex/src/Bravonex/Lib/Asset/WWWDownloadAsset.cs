using System;
using UnityEngine;

using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	class WWWDownloadAsset<T> : IAssetStorategy<T> where T : class
	{
		public WWWDownloadAsset (IWWWAssetBuilder<T> builder, Location loc)
		{
			this.builder = builder;
			this.url = loc.SourceURL;
			this.path = loc.LocalPath;
		}

		IWWWAssetBuilder<T> builder;
		string url;
		string path;

		public string Id {
			get {
				// The id is keyed by the source URL, not by the local path.
				return "WWWDownloadAsset:" + url;
			}
		}

		public bool IsOnLocal {
			get {
				return path.Exists ();
			}
		}

		public long LoadSize (T asset)
		{
			return builder.LoadSize (asset);
		}

		public void Download (bool beforeLoading, Action callback, Action onError)
		{
			// A file that is already on disk completes at once without queuing a request.
			if (IsOnLocal) {
				callback.Call ();
				return;
			}

			var item = new BravonexAssetDownloadQueue.Item ();

			item.url = url;

			// An empty response writes nothing and counts as a failed download.
			item.onFinish = www => {
				byte[] data = www.bytes;
				if (data.Length > 0) {
					// The fetched bytes are written to the local path before the callback, so Load
					// can then read the file.
					FileUtils.WriteAllBytes (path, data);
					callback.Call ();
				} else {
					onError.Call ();
				}
			};
			item.onError = message => {
				UnityEngine.Debug.LogError ("Download error:" + message + " on " + url);
				onError.Call ();
			};

			// Downloads needed before loading go at high priority, and the rest at normal
			// priority.
			BravonexAssetDownloadQueue.Instance.Add (beforeLoading ? BravonexAssetDownloadQueue.Priority.high : BravonexAssetDownloadQueue.Priority.normal, item);
		}

		public void Load (AssetInstance<T> instance, Action<T> callback)
		{
			if (!IsOnLocal) {
				throw new Exception ();
			}

			var item = new BravonexAssetDownloadQueue.Item ();
			// The cached file is read back through the same queue at high priority.
			item.url = "file://" + path;
			item.onFinish = www => {
				builder.Create (www, callback);
			};
			item.onError = message => {
				UnityEngine.Debug.LogError ("Download error:" + message + " on " + url);
			};

			BravonexAssetDownloadQueue.Instance.Add (BravonexAssetDownloadQueue.Priority.high, item);
		}

		public void Unload (T asset)
		{
			builder.Destroy (asset);
		}
	}

	class WWWLocalAsset<T> : IAssetStorategy<T> where T : class
	{
		public WWWLocalAsset (IWWWAssetBuilder<T> builder, string path)
		{
			this.builder = builder;
			this.path = path;
		}

		IWWWAssetBuilder<T> builder;
		string path;

		public string Id {
			get {
				// The id is keyed by the local path.
				return "WWWLocalAsset:" + path;
			}
		}

		public bool IsOnLocal {
			get {
				return path.Exists ();
			}
		}

		public long LoadSize (T asset)
		{
			return builder.LoadSize (asset);
		}

		public void Download (bool beforeLoading, Action callback, Action onError)
		{
			if (!IsOnLocal) {
				// A missing file throws instead of calling onError.
				throw new Exception ("No such file:" + path);
			}
			callback.Call ();
		}

		public void Load (AssetInstance<T> instance, Action<T> callback)
		{
			if (!IsOnLocal) {
				throw new Exception ();
			}

			var item = new BravonexAssetDownloadQueue.Item ();
			item.url = "file://" + path;
			item.onFinish = www => {
				builder.Create (www, callback);
			};
			item.onError = message => {
				UnityEngine.Debug.LogError ("Download error:" + message + " on " + path);
			};

			BravonexAssetDownloadQueue.Instance.Add (BravonexAssetDownloadQueue.Priority.high, item);
		}

		public void Unload (T asset)
		{
			builder.Destroy (asset);
		}
	}
}
