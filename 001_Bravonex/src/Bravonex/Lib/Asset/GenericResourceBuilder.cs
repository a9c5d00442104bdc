using System;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// An asset of type T under Resources, by its path without extension.
	/// </summary>
	public class GenericResourceBuilder<T> : IResourceAssetBuilder<T> where T : UnityEngine.Object
	{
		public string Name(string path)
		{
			return typeof(T).Name + ":" + path;
		}

		public bool IsOnLocal(string path)
		{
			return Resources.Load<T>(path) != null;
		}

		public void Create(string path, Action<T> callback)
		{
			callback.Call(Resources.Load<T>(path));
		}

		public void Destroy(T asset)
		{
			Resources.UnloadAsset(asset);
		}
	}
}
