using System;
using System.Collections.Generic;
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// Cache of one asset: downloads and loads it through its strategy once, hands it to every
	/// instance, and unloads it when asked while no instance is alive any more. Instances are held
	/// weakly, so dropping the last reference is what frees the asset for the sweep.
	/// </summary>
	public class AssetContainer<T> : IAssetContainer where T : class
	{
		IAssetStorategy<T> storategy;
		Func<int> frameCount;

		T asset;
		bool isLoading;
		bool isDownloading;
		Callback downloaded;
		Callback downloadError;
		Callback<T> loaded;
		List<WeakReference> instances;
		/// <summary>
		/// Holds what the loaded asset depends on (DependsOn of the strategy) until it is unloaded.
		/// </summary>
		AssetInstance<T> owner;

		int recentlyUsedAt;
		int firstLoadingAt;
		Dictionary<string, IAssetContainer> parents;
		Dictionary<string, IAssetContainer> children;

		public Action NotifyLoad { get; set; }
		public Action NotifyUnload { get; set; }

		public AssetContainer(IAssetStorategy<T> storategy, Func<int> frameCount)
		{
			this.storategy = storategy;
			this.frameCount = frameCount;
			downloaded = new Callback();
			downloadError = new Callback();
			loaded = new Callback<T>();
			instances = new List<WeakReference>();
			parents = new Dictionary<string, IAssetContainer>();
			children = new Dictionary<string, IAssetContainer>();
		}

		public string Id { get { return storategy.Id; } }
		public bool IsOnLocal { get { return storategy.IsOnLocal; } }
		public bool IsLoaded { get { return loaded.Status; } }
		public bool IsLoading { get { return isLoading; } }

		public bool IsInUse
		{
			get
			{
				instances.RemoveAll(w => !w.IsAlive);
				return instances.Count > 0;
			}
		}

		public long LoadSize { get { return IsLoaded ? storategy.LoadSize(asset) : 0; } }
		public int RecentlyUsedAt { get { return recentlyUsedAt; } }
		public int FirstLoadingAt { get { return firstLoadingAt; } }
		public Dictionary<string, IAssetContainer> Parents { get { return parents; } }
		public Dictionary<string, IAssetContainer> Children { get { return children; } }

		public T Asset { get { return asset; } }

		/// <summary>
		/// Starts the download once; a failed download may be started again.
		/// </summary>
		public void Download(bool beforeLoading)
		{
			if (downloaded.Status || isDownloading) return;
			isDownloading = true;
			storategy.Download(beforeLoading, () =>
			{
				isDownloading = false;
				downloaded.Call();
			}, () =>
			{
				isDownloading = false;
				var error = downloadError;
				downloadError = new Callback();
				error.Call();
			});
		}

		public void AddDownloadCallback(Action callback)
		{
			downloaded.AddAction(callback);
		}

		public void AddErrorOnDownloadingCallback(Action callback)
		{
			downloadError.AddAction(callback);
		}

		/// <summary>
		/// A new instance; loading starts with the first one (download first, high priority).
		/// </summary>
		public AssetInstance<T> CreateInstance()
		{
			var instance = new AssetInstance<T>(this);
			instances.Add(new WeakReference(instance));
			Load();
			return instance;
		}

		public void AddLoadCallback(Action<T> callback)
		{
			loaded.AddAction(callback);
		}

		public void UpdateRecentlyUsedAt()
		{
			recentlyUsedAt = frameCount();
		}

		void Load()
		{
			UpdateRecentlyUsedAt();
			if (IsLoaded || isLoading) return;
			isLoading = true;
			firstLoadingAt = frameCount();
			var self = owner = new AssetInstance<T>(this);
			AddErrorOnDownloadingCallback(() => { isLoading = false; });
			AddDownloadCallback(() => storategy.Load(self, a =>
			{
				// Unloaded while it was loading: the late result is thrown away.
				if (owner != self)
				{
					storategy.Unload(a);
					return;
				}
				isLoading = false;
				asset = a;
				UpdateRecentlyUsedAt();
				loaded.Call(a);
				NotifyLoad.Call();
			}));
			Download(true);
		}

		public void DestroyIfNoReference()
		{
			if (IsLoaded && !IsInUse)
			{
				Unload();
			}
		}

		public void DestroyForce()
		{
			if (IsLoaded || isLoading)
			{
				Unload();
			}
		}

		void Unload()
		{
			var a = asset;
			asset = null;
			owner = null;
			isLoading = false;
			loaded.Clear();
			if (a != null)
			{
				storategy.Unload(a);
			}
			NotifyUnload.Call();
		}
	}
}
