/*
 * Declares how a T asset is named and checked for locality from a path, then created and
 * destroyed.
 */
using Bravonex.Helper;
using System;

namespace Bravonex.Lib.Asset
{
	public interface IResourceAssetBuilder<T> where T: class
	{
		string Name (string path);
		bool IsOnLocal (string path);

		void Create (string path, Action<T> callback);
		void Destroy (T asset);
	}
}
