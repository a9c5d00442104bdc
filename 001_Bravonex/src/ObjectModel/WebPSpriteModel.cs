/*
 * Builds the sprite model for a webp element. The src attribute under the remote root gives a WebP
 * texture strategy, which is wrapped to yield a sprite at the element's position and crop. The
 * shared asset cache then makes a factory for it, and the untyped and the sprite-typed property
 * return that same factory.
 */
using System;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using UnityEngine;

namespace ObjectModel
{
	/// <summary>
	/// WebP画像クラス
	/// </summary>
	public class WebPSpriteModel : SingleSpriteBase, IGraphic, ISpriteGraphic, ISingleSprite
	{
		TextureToSprite storategy;
		AssetFactory<UnityEngine.Sprite> factory;

		public WebPSpriteModel(XElement e, String remoteRoot)
			: base(e)
		{
			var texture = Bravonex.Asset.CreateWebPTexture.New(remoteRoot, e.AttributeNNString("src"));
			this.storategy = new TextureToSprite(this.PixelPosition, this.Crop, Utility.PixelsToUnits, texture);
			this.factory = BravonexAssetCache.Instance.CreateFactoryByStorategy<UnityEngine.Sprite>(this.storategy);
		}

		float? ISingleSprite.Duration
		{
			get
			{
				return Duration;
			}
		}

		public IAssetStorategy<Sprite> Storategy
		{
			get { return this.storategy; }
		}

		public AssetFactory Factory
		{
			get { return this.factory; }
		}

		public AssetFactory<Sprite> SpriteFactory
		{
			get { return this.factory; }
		}
	}
}
