/*
 * Builds a sprite from child elements merged into one texture. Each child supplies a merge step,
 * and the steps are handed to a merged texture. That texture is then turned into a sprite at this
 * element's position and crop. The shared asset cache makes a factory for that strategy, returned
 * by both the untyped and the sprite-typed property.
 */
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectModel
{
	public class MergedSpriteModel : SingleSpriteBase, IGraphic, ISpriteGraphic, ISingleSprite
	{
		IAssetStorategy<Sprite> storategy;
		AssetFactory<Sprite> factory;

		public MergedSpriteModel(XElement e, String remoteRoot)
			: base(e)
		{
			var list = this.CreateGraphics(e.Elements(), remoteRoot);
			var merge = new MergedTexture(list.Select(m => m.MergeStorategy()));
			this.storategy = new TextureToSprite(this.PixelPosition, this.Crop, Utility.PixelsToUnits, merge);
			this.factory = BravonexAssetCache.Instance.CreateFactoryByStorategy(this.storategy);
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
