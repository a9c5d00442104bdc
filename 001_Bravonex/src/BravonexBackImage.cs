using UnityEngine;
using Bravonex.Lib.Asset;

/// <summary>
/// A nine-patch image (the "patcheryt" kind), shown as its one sprite.
/// </summary>
public class BravonexBackImage : BravonexGenericImage
{
	public void Create(AssetFactory<Sprite> factory, Vector2 originalSize, int offset)
	{
		Create(factory);
	}
}
