using System;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// Handle on a cached asset by its container: downloads it ahead, or creates instances of it.
	/// </summary>
	public class AssetFactory
	{
		IAssetContainer container;

		public AssetFactory(IAssetContainer container)
		{
			this.container = container;
		}

		public string Id { get { return container.Id; } }
		public bool IsOnLocal { get { return container.IsOnLocal; } }

		/// <summary>
		/// beforeLoading puts the download ahead of prefetches; callback and onError may be null.
		/// </summary>
		public void Download(bool beforeLoading = false, Action callback = null, Action onError = null)
		{
			container.AddDownloadCallback(callback);
			container.AddErrorOnDownloadingCallback(onError);
			container.Download(beforeLoading);
		}
	}

	public class AssetFactory<T> : AssetFactory where T : class
	{
		AssetContainer<T> container;

		public AssetFactory(AssetContainer<T> container) : base(container)
		{
			this.container = container;
		}

		public AssetInstance<T> Create()
		{
			return container.CreateInstance();
		}
	}
}
