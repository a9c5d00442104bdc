/*
 * Builds a sprite over a loaded texture with an optional crop and a pivot offset in pixels. Load
 * creates a dependent texture instance and makes the sprite once the texture arrives. The id joins
 * the offset, the crop and the texture factory id.
 */
using System;
using UnityEngine;

using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	public class TextureToSprite : IAssetStorategy<Sprite>
	{
		public TextureToSprite (Vector2 pixelOffset, Rect? crop, float pixelsToUnits, IAssetStorategy<Texture2D> storategy)
		{
			this.pixelOffset = pixelOffset;
			this.crop = crop;
			this.pixelsToUnits = pixelsToUnits;

			factory = BravonexAssetCache.Instance.CreateFactoryByStorategy (storategy);

			id = "TextureToSprite:" + pixelOffset.ToString ();
			if (crop.HasValue) {
				id += "-" + crop.Value.ToString ();
			}
			id += ":" + factory.Id;
		}

		Vector2 pixelOffset;
		Rect? crop;
		float pixelsToUnits;
		AssetFactory<Texture2D> factory;

		string id;

		public string Id {
			get {
				return id;
			}
		}

		public bool IsOnLocal {
			get {
				return factory.IsOnLocal;
			}
		}

		public long LoadSize (Sprite asset)
		{
			return 1;
		}

		public void Download (bool beforeLoading, Action callback, Action onError)
		{
			factory.Download (beforeLoading, callback, onError);
		}

		public void Load (AssetInstance<Sprite> instance, Action<Sprite> callback)
		{
			AssetInstance<Texture2D> sourceInst = factory.Create ();
			instance.DependsOn (sourceInst);

			sourceInst.AddLoadCallback (tex => {
				Rect rect;
				if(crop.HasValue){
					var c = crop.Value;
					// The crop's y counts from the top and is flipped to Unity's bottom-up rect:
					// with a 256-high texture, crop (16,32,64,48) gives y = 256-48-32 = 176.
					rect = new Rect(c.x, tex.height - c.height - c.y, c.width, c.height);
				}else{
					rect = new Rect(0, 0, tex.width, tex.height);
				}

				// The pixel offset becomes a fraction of the rect: (8,-4) on 64×48 gives
				// (0.125,-0.083), so the pivot is (0.375,0.583).
				Vector2 offset = new Vector2 (pixelOffset.x / rect.width, pixelOffset.y / rect.height);

				var sprite = Sprite.Create (tex, rect, Vector2.one * 0.5f - offset, pixelsToUnits);

				callback.Call (sprite);
			});
		}

		public void Unload (Sprite asset)
		{
			// Only the sprite is destroyed, because the texture belongs to the texture factory.
			UnityEngine.Object.Destroy (asset);
		}
	}
}
