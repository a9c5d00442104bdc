/*
 * Declares a sprite graphic with an optional duration and an IAssetStorategy<Sprite>.
 */
using Bravonex.Lib.Asset;
using UnityEngine;

namespace ObjectModel
{
	public interface ISingleSprite : IGraphic, ISpriteGraphic
	{
		float? Duration { get; }
		IAssetStorategy<Sprite> Storategy { get; }
	}
}
