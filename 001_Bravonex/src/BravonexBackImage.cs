using UnityEngine;
using Bravonex.Lib.Asset;

/// <summary>
/// A nine-patch image (the "patcheryt" kind): one sprite with its original size and border
/// offset in pixels.
/// </summary>
public class BravonexBackImage : BravonexGenericImage
{
	public Vector2 OriginalSize { get; private set; }
	public int BorderOffset { get; private set; }

	public void Create(AssetFactory<Sprite> factory, Vector2 originalSize, int offset)
	{
		OriginalSize = originalSize;
		BorderOffset = offset;
		Create(factory);
	}
}
