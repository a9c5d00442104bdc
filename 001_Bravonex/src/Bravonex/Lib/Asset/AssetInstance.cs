using System;
using System.Collections.Generic;
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// One use of a cached asset: while an instance is reachable its container counts as in use.
	/// Instances it depends on (the texture under a sprite, say) live as long as it does.
	/// </summary>
	public class AssetInstance<T> : IAssetInstance where T : class
	{
		AssetContainer<T> container;
		List<IAssetInstance> dependencies;

		internal AssetInstance(AssetContainer<T> container)
		{
			this.container = container;
			dependencies = new List<IAssetInstance>();
		}

		public string Id { get { return container.Id; } }

		/// <summary>
		/// Null until loaded.
		/// </summary>
		public T Asset { get { return container.Asset; } }

		public void UpdateRecentlyUsedAt()
		{
			container.UpdateRecentlyUsedAt();
		}

		/// <summary>
		/// Runs at once when the asset is already loaded.
		/// </summary>
		public void AddLoadCallback(Action<T> callback)
		{
			container.AddLoadCallback(asset =>
			{
				UpdateRecentlyUsedAt();
				callback.Call(asset);
			});
		}

		public void AddLoadCallback(Action callback)
		{
			AddLoadCallback(asset => callback.Call());
		}

		public void DependsOn(IAssetInstance child)
		{
			dependencies.Add(child);
		}
	}
}
