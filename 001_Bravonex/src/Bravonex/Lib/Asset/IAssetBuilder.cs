/*
 * Declares how an asset of type T is built from bytes, measured and destroyed.
 */
using Bravonex.Helper;
using System;

namespace Bravonex.Lib.Asset
{
	public interface IAssetBuilder<T> where T : class
	{
		long LoadSize (T asset);

		void Create (byte[] data, Action<T> callback);
		void Destroy (T asset);
	}
}
