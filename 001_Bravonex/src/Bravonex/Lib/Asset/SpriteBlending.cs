/*
 * Makes a new sprite by running the base sprite's texture through a chain of blend actions on
 * temporary ARGB32 render textures, reading the final one back into a new Texture2D. The new
 * sprite keeps the base sprite's rect, pixels-to-units and visual centre. Unload destroys both the
 * created texture and the sprite.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using Bravonex.Helper;

namespace Bravonex.Lib.Asset
{
	/// <summary>
	/// Blend teoxture
	/// テクスチャー合成用
	/// </summary>
	public class SpriteBlending : IAssetStorategy<Sprite>
	{
		public struct Blend{
			public string id;
			public Action<Texture, RenderTexture> blend;
		}

		string identifier;

		AssetFactory<Sprite> baseSpriteFactory;

		Action<Texture, RenderTexture>[] blends;

		public SpriteBlending (IAssetStorategy<Sprite> baseSprite, IEnumerable<Blend> blends)
		{
			baseSpriteFactory = BravonexAssetCache.Instance.CreateFactoryByStorategy (baseSprite);
			var blendsAry = blends.ToArray ();

			// The fold is seeded with the base id, so base "X" with blends "a" and "b" gives
			// "SpriteBlending:X<a<b".
			identifier = "SpriteBlending:" + blendsAry.Select (b => b.id).Aggregate (baseSpriteFactory.Id, (a, b) => a + "<" + b);
			this.blends = blendsAry.Select (b => b.blend).ToArray ();
		}

		public string Id {
			get {
				return identifier;
			}
		}

		public bool IsOnLocal {
			get {
				return baseSpriteFactory.IsOnLocal;
			}
		}

		public long LoadSize (Sprite asset)
		{
			return asset.texture.LoadSize ();
		}

		public void Download (bool beforeLoading, Action callback, Action onError)
		{
			baseSpriteFactory.Download (beforeLoading, callback, onError);
		}

		public void Load (AssetInstance<Sprite> instance, Action<Sprite> callback)
		{
			var baseSpriteDependence = baseSpriteFactory.Create ();
			instance.DependsOn (baseSpriteDependence);

			baseSpriteDependence.AddLoadCallback (baseSprite => {
				int w = baseSprite.texture.width;
				int h = baseSprite.texture.height;

				// The size comes from the whole base texture, not from the sprite rect.
				var texA = RenderTexture.GetTemporary (w, h, 0, RenderTextureFormat.ARGB32);

				// The first blend reads the base texture. Each later blend reads the previous
				// output into a fresh temporary and then releases the old one, so three blends go
				// base→T1, T1→T2 (T1 released), T2→T3 (T2 released).
				foreach (var blend in blends.Take(1)) {
					blend.Call (baseSprite.texture, texA);
				}
				foreach (var blend in blends.Skip(1)) {
					var texB = texA;
					texA = RenderTexture.GetTemporary (w, h, 0, RenderTextureFormat.ARGB32);

					blend.Call (texB, texA);
					RenderTexture.ReleaseTemporary (texB);
				}


				var result = new Texture2D (w, h, TextureFormat.ARGB32, false);
				// ReadPixels copies from the active render texture, so texA is made active for the
				// read and the active texture is cleared afterwards.
				RenderTexture.active = texA;
				result.ReadPixels (new Rect (0, 0, w, h), 0, 0);
				result.Apply ();
				RenderTexture.active = null;
				RenderTexture.ReleaseTemporary (texA);

				// The pivot is the bounds centre as a fraction of the size: a centre of (0.5,0)
				// with size (2,2) gives offset (0.25,0) and pivot (0.25,0.5).
				Vector2 offset = baseSprite.bounds.center;
				offset.x /= baseSprite.bounds.size.x;
				offset.y /= baseSprite.bounds.size.y;

				callback.Call (Sprite.Create (result, baseSprite.rect, Vector2.one * 0.5f - offset, baseSprite.PixelsToUnits ()));
			});
		}

		public void Unload (Sprite asset)
		{
			// The texture was created in Load and belongs to this sprite, so it is destroyed along
			// with it.
			UnityEngine.Object.Destroy (asset.texture);
			UnityEngine.Object.Destroy (asset);
		}
	}
}
