/*
 * Shows one sprite through its own rendering layer and cross-fades between two such images by
 * driving TransProgress on the images of a front and a back layer. Create builds the layer and its
 * sprite image and calls imageReady when the sprite asset loads. In a transition the incoming
 * image hands its layer to this one, the old layer is drawn on top and fades out, and it is
 * destroyed when the counter ends.
 */
using UnityEngine;

using Bravonex.Helper;
using Bravonex.Lib.Asset;
using ObjectModel;
using Bravonex;

public class BravonexTransitionImage : BravonexImage, IImageController, Prefabable
{
    public ImageInterface model;
    BravonexLayer layer;

    public override ActionVariables Variables
    {
        get { return base.Variables; }
        set
        {
            base.Variables = value;

            if( Variables != null && layer != null )
            {
                foreach( var img in layer.AllImages() )
                {
                    img.Variables = Variables;
                }
            }
			if( layer != null ) layer.Render();

			variablesReady.Call();
        }
    }

	/// <summary>
	/// Unlike the base version it does not call variablesReady; the Variables setter calls it after
	/// pushing the variables to the layer.
	/// </summary>
	protected override void VariablesReflesh()
	{
		Variables.Reflesh();
	}

    /// <summary>
    /// Position and scale are ignored here; color is forwarded to the graphic and reported with
    /// true.
    /// </summary>
    public override bool SetPosition(Vector2 pos)
    {
        return false;
    }

    public override bool SetScale(Vector2 size)
    {
        return false;
    }

    public override bool SetColor(Color col)
    {
        base.SetColor(col);
        return true;
    }

    public BravonexTransitionGraphic Create(AssetFactory<Sprite> factory)
    {
        var graphic = gameObject.AddComponent<BravonexTransitionGraphic>();
        
        layer = Parent.Parent.AddLayer(Name, true);
        layer.GetComponent<Camera>().depth = 0;
        graphic.Layer = layer;

        var graphic_image = Prefab<BravonexSpriteImage>.Create(Name, this.Parent.gameObject);
        graphic.Layer.AddImage(graphic_image);

        // model must be set before Create, since its properties are applied to the new sprite
        // image.
        model.SetProperty(graphic_image);
        var instance = factory.Create();
        graphic_image.Instance = instance;

        instance.AddLoadCallback( sprite =>
        {
            if (graphic_image != null)
            {
                graphic_image.SpriteGraphic.Sprite = sprite;
                if (graphic_image.Variables != null)
                {
                    graphic_image.Variables.Reflesh();
                    if( layer != null ) layer.Render();
                }
            }
            // imageReady is called even when the sprite image was destroyed before the load
            // finished.
            imageReady.Call();
        });

        return graphic;
    }


    public override ICounter Transition(ImageInterface other)
    {
        IImageController image = new SpriteAttribute(GetTransitionName(), Variables, Parent).Create(other);

        // Only another BravonexTransitionImage takes the layer-based cross-fade; any other image
        // falls back to fading out and in.
        if( image is BravonexTransitionImage )
        {
            return Transition(image as BravonexTransitionImage, other);
        }
        else
        {
            return TransitionBase(image);
        }
    }
    ICounter Transition(BravonexTransitionImage image, ImageInterface other)
    {
        image.GetComponent<Renderer>().enabled = false;
        var backLayer = image.layer;
        // Clearing the new image's layer keeps its OnDestroy from destroying the layer, which this
        // image now takes over.
        image.layer = null;
        
        backLayer.RemoveRenderTexture();

        // The taken layer renders into this image's render texture with a transparent background,
        // and its images start at TransProgress 0.
        backLayer.Texture = layer.Texture;
        backLayer.GetComponent<Camera>().backgroundColor = Color.clear;

        foreach (var img in backLayer.AllImages())
        {
            img.Graphic.TransProgress = 0;
        }

        var frontLayer = this.layer;
        this.layer = backLayer;

        // The old layer's camera draws after it at depth 1 and clears only depth, so it stays over
        // the new one while fading.
        frontLayer.GetComponent<Camera>().depth = 1;
        frontLayer.GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;


        var counter = new SyncedCounter();
        using( var sync = counter.Sync() )
        {
            AddOnLoad(sync.Add());
            image.AddOnLoad(sync.Add());

            if (PlayingTransition != null)
            {
                PlayingTransition.AddCallBack(sync.Add());
                PlayingTransition.Skip();
            }
        }

        counter.CallFront = () =>
        {
            // The incoming object itself is destroyed at once; only its layer, already detached,
            // lives on.
            image.DestorySelf();
        };
        counter.CallUpdate = t =>
        {
            if (frontLayer != null)
            {
                foreach (var img in frontLayer.AllImages())
                {
                    // Front and back add up to 1: at t = 0.3 the front is at 0.7 and the back at
                    // 0.3.
                    img.Graphic.TransProgress = 1 - t;
                }
            }
            if (backLayer != null)
            {
                foreach (var img in backLayer.AllImages())
                {
                    img.Graphic.TransProgress = t;
                }
            }
            if (Variables != null) Variables.InvokeUpdateEvent();
        };
        counter.CallBack = () =>
        {
            if (frontLayer != null)
            {
                frontLayer.UnsetRenderTexture();
                frontLayer.DestorySelf();
            }
        };

        PlayingTransition = counter;

        PlayingTransition.AddCallBack(()=>PlayingTransition = null);

        return counter;
    }

    public void OnCreate()
    {
        gameObject.layer = ImageManager.ImageLayer;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (layer != null)
        {
            this.layer.DestorySelf();
            this.layer = null;
        }
    }
}
