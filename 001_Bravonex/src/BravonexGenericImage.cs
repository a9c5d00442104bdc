using UnityEngine;
using Bravonex;
using Bravonex.Lib.Asset;

/// <summary>
/// An image of one sprite, shown once the sprite has loaded.
/// </summary>
[RequireComponent(typeof(BravonexTransitionSprite))]
public class BravonexGenericImage : BravonexImage, IImageController, Prefabable
{
	AssetInstance<Sprite> instance;

	public void Create(AssetFactory<Sprite> factory)
	{
		instance = factory.Create();
		instance.AddLoadCallback(sprite =>
		{
			// The image may be gone before its sprite arrives.
			if (this != null)
			{
				GetComponent<BravonexTransitionSprite>().Sprite = sprite;
			}
			imageReady.Call();
		});
	}

	public void OnCreate()
	{
		gameObject.layer = ImageManager.ImageLayer;
	}
}
