/*
 * Extends ImageInterface with a Sprite AssetFactory.
 */
using Bravonex.Lib.Asset;
using Bravonex.XML.Scenario;
using UnityEngine;

namespace ObjectModel
{
	public interface SpriteImageInterface : ImageInterface
	{
		AssetFactory<UnityEngine.Sprite> SpriteAsset { get; }
	}
}
