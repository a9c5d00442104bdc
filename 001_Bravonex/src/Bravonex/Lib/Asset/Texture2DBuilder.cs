using System;
using UnityEngine;
using Bravonex.Helper;
using Bravonex.Lib.Thread;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// PNG or JPEG bytes to a texture. Textures are made on the main thread, so Create hands the
	/// work there when it is called from the sub thread.
	/// </summary>
	public class Texture2DBuilder : IAssetBuilder<Texture2D>
	{
		public long LoadSize(Texture2D asset)
		{
			return asset.LoadSize();
		}

		public void Create(byte[] data, Action<Texture2D> callback)
		{
			MainThreadQueue.Instance.AddToMainThread(() =>
			{
				var tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				tex.LoadImage(data);
				callback.Call(tex);
			});
		}

		public void Destroy(Texture2D asset)
		{
			UnityEngine.Object.Destroy(asset);
		}
	}

	/// <summary>
	/// WebP bytes to a texture through the native decoder, on the main thread.
	/// </summary>
	public class WebPTextureBuilder : IAssetBuilder<Texture2D>
	{
		public long LoadSize(Texture2D asset)
		{
			return asset.LoadSize();
		}

		public void Create(byte[] data, Action<Texture2D> callback)
		{
			MainThreadQueue.Instance.AddToMainThread(() => callback.Call(new WebPDecoder(data).Convert()));
		}

		public void Destroy(Texture2D asset)
		{
			UnityEngine.Object.Destroy(asset);
		}
	}

	/// <summary>
	/// AssetBundle bytes to the audio clip of the given name inside the bundle.
	/// </summary>
	public class BundledAudioClipBuilder : IAssetBuilder<AudioClip>
	{
		string name;

		public BundledAudioClipBuilder(string name)
		{
			this.name = name;
		}

		public long LoadSize(AudioClip asset)
		{
			return asset.samples * asset.channels * 2;
		}

		public void Create(byte[] data, Action<AudioClip> callback)
		{
			MainThreadQueue.Instance.AddToMainThread(() =>
			{
				var bundle = AssetBundle.CreateFromMemoryImmediate(data);
				var clip = bundle.LoadAsset<AudioClip>(name);
				bundle.Unload(false);
				callback.Call(clip);
			});
		}

		public void Destroy(AudioClip asset)
		{
			UnityEngine.Object.Destroy(asset);
		}
	}
}
