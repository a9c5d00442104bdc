/*
 * Extends IGraphic with an AssetFactory typed for Sprite.
 */
using Bravonex.Lib.Asset;
using UnityEngine;

namespace ObjectModel
{
	public interface ISpriteGraphic : IGraphic
	{
		AssetFactory<Sprite> SpriteFactory { get; }
	}
}
