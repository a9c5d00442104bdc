/*
 * A single sprite image component placed on the image layer when created; it cannot start
 * transitions, so Transition always throws NotSupportedException.
 */
using UnityEngine;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using ObjectModel;

[RequireComponent(typeof(BravonexTransitionSprite))]
public class BravonexSpriteImage : BravonexImage, IImageController, Prefabable
{
	public AssetInstance<Sprite> instance;

	public BravonexTransitionSprite SpriteGraphic
	{
		get {return this.GetComponent<BravonexTransitionSprite>();}
	}

    /// <summary>
    /// Setter only; the asset instance is also reachable through the public field.
    /// </summary>
    public AssetInstance<Sprite> Instance
    {
        set
        {
            this.instance = value;
        }
    }

	public override ICounter Transition(ImageInterface other)
	{
		throw new System.NotSupportedException();
	}

	public void OnCreate()
	{
		gameObject.layer = ImageManager.ImageLayer;

	}	
}
