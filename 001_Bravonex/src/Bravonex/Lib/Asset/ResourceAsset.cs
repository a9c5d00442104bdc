/*
 * Loads assets through a resource builder keyed by a path with its extension cut. Download
 * transfers nothing: it only checks local availability. Load and Unload pass creation and
 * destruction to the builder.
 */
using System;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	public class ResourceAsset<T> : IAssetStorategy<T> where T : class
	{
		public ResourceAsset (IResourceAssetBuilder<T> builder, string path)
		{
			this.path = Utility.CutExtname (path);
			this.builder = builder;
		}

		string path;
		Type asset;
		IResourceAssetBuilder<T> builder;

		public string Id {
			get {
				return "ResourceAsset:" + builder.Name (path);
			}
		}

		public bool IsOnLocal {
			get {
				return builder.IsOnLocal (path);
			}
		}

		public long LoadSize (T asset)
		{
			return 0;
		}

		public void Download (bool beforeLoading, Action callback, Action onError)
		{
			if (!IsOnLocal) {
				// A missing resource throws instead of calling onError.
				throw new Exception ("No such file:" + Id);
			}

			callback.Call ();
		}

		public void Load (AssetInstance<T> instance, Action<T> callback)
		{
			builder.Create (path, asset => callback.Call (asset));
		}

		public void Unload (T asset)
		{
			builder.Destroy (asset);
		}

	}
}
