/*
 * Composes a screen image from several generic images rendered into a layer, and cross-fades
 * between such layers in a shader through the screen graphic. CreateLayer builds a layer with one
 * image per graphic and calls its callback once all have loaded; Create uses it for the main layer
 * and Transition(ScreenImage) for the incoming one. The Variables setter pushes the shared
 * variables to every image of the main layer.
 */
using System;
using UnityEngine;

using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using ObjectModel;

/// <summary>
/// <see cref="BravonexScreen"/>が持つ子供GameObjectの共通特徴を実現したClassです。
/// </summary>
/// <see cref="BravonexScreen"/>
/// <see cref="BravonexImage" />
/// <see cref="BravonexImageBase" />
/// <see cref="BravonexBehaviour" />
/// <see cref="IImageController"/>
[RequireComponent(typeof(BravonexScreenGraphic))]
public class BravonexScreenImage : BravonexImage, IImageController, Prefabable
{
	ActionVariables variables;
	public override ActionVariables Variables
	{
		get { return variables; }
		set
		{
			// Kept in a plain field instead of the base holder, so the base setter and its refresh
			// are not run; variablesReady is called directly at the end.
			variables = value;

			var graphic = GetComponent<BravonexScreenGraphic>();

			foreach( var image in graphic.MainLayer.AllImages() )
			{
				image.Variables = variables;
			}
			variablesReady.Call();
		}
	}

	public BravonexScreenGraphic Create( string _name, ScreenImage image )
	{
		var layer = CreateLayer( _name, image, () => { imageReady.Call(); } );

		var graphic = GetComponent<BravonexScreenGraphic>();

		graphic.MainLayer = layer;

		return graphic;
	}
	public BravonexLayer CreateLayer( string _name, ScreenImage image, Action _onLoad )
	{
		var layer = Parent.Parent.AddLayer( _name, true );

		var syncs = new Synchronize();

		using( var sync = syncs.Start() )
		{
			// Images are named segment0, segment1 and so on, in the order of image.Graphics.
			int count = 0;

			foreach ( var graphic in image.Graphics )
			{
				SpriteAttribute attr = null;
				if (variables == null)
				{
					// このパスで生成したSpriteAttributeは親ImageのDestoryにより破壊される
					attr = new SpriteAttribute("segment" + count, 0, layer);
				}
				else
				{
					attr = new SpriteAttribute("segment" + count, variables, layer);
				}
				
				var image_result = Prefab<BravonexGenericImage>.Create(graphic.Factory.Id, layer.gameObject);
				
				attr.Create( image_result );

				image.SetProperty( image_result );

				image_result.Create(graphic.SpriteFactory);

				image_result.Graphic.FadeOpacity = 1;

				image_result.AddOnLoad(sync.Add());

				count += 1;
			} 
		}

		// Refreshed once after every image is attached rather than per image.
		if (variables != null) variables.Reflesh();

		syncs.AddCallback( _onLoad );

		return layer;
	}

	public override ICounter Transition(ImageInterface other)
	{
		if( other is ScreenImage )
		{
			return Transition( other as ScreenImage );
		}
		return base.Transition(other);
	}

	ICounter Transition(ScreenImage other)
	{
		BravonexLayer layer = null;

		var counter = new SyncedCounter();

		// The counter is linked to this image's load, the new layer's load and the end of any
		// running transition, which is skipped.
		using(var sync = counter.Sync() )
		{
			AddOnLoad( sync.Add() );

			layer = CreateLayer(GetTransitionName(), other, sync.Add());

			if( PlayingTransition != null )
			{
				PlayingTransition.AddCallBack( sync.Add() );
				PlayingTransition.Skip();
			}
		}

		var screen = GetComponent<BravonexScreenGraphic>();

		counter.CallFront = () =>
		{
			screen.TransitionTime = 0;
	    	// The new layer's texture becomes the shader's back texture, and TransitionTime then
	    	// follows t.
	    	screen.BackTexture = layer.Texture; 
		};
		counter.CallUpdate = t => screen.TransitionTime = t;
		counter.CallBack = () =>
		{
			screen.TransitionTime = 0;
			screen.MainLayer.RemoveRenderTexture();
			screen.MainLayer.DestorySelf();
			// The old main layer is destroyed with its render texture and the new layer becomes the
			// main layer, with time reset to 0.
			screen.Swap( layer );
		};

		PlayingTransition = counter;

		// Clears the playing transition when this one ends.
		PlayingTransition.AddCallBack( () => PlayingTransition = null );

		return counter;
	}


	public void OnCreate()
	{
		gameObject.layer = ImageManager.ImageLayer;
	}
}
