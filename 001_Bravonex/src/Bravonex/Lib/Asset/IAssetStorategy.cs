/*
 * Declares how one asset of type T is downloaded, loaded into an AssetInstance, measured and
 * unloaded; Download reports through separate success and error callbacks.
 */
using Bravonex.Helper;
using System;

namespace Bravonex.Lib.Asset
{
	public interface IAssetStorategy<T> where T : class
	{
		string Id { get; }
		bool IsOnLocal { get; }
		
		long LoadSize (T asset);

		void Download (bool beforeLoading, Action callback, Action onError);
		void Load (AssetInstance<T> instance, Action<T> callback);
		void Unload (T asset);
	}
}
