/*
 * A layer set whose layers are window layers that draw into the main camera's texture using its
 * viewport rect. WindowOpacity pushes one opacity value to every layer and to each unfrozen image
 * graphic beneath them, and new layers take the current value. Load rebuilds the layers from a
 * record and creates a text container per window, styled from the constant table. It shows the
 * style image where there is one and promotes the main layer once all images have reported.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using Bravonex;
using Bravonex.Helper;
using ObjectModel;

public class BravonexWindowLayerSet : BravonexLayerSet
{
	BravonexRenderCamera mainCamera;
	
	public BravonexRenderCamera MainCamera
	{
		set{ mainCamera = value; }
	}
	
	float windowOpacity = 1.0f;
	public float WindowOpacity
	{
		get{ return windowOpacity; }
		set
		{
			windowOpacity = value;
			// Layers is read from the hierarchy on each access, so only layers that exist now are
			// updated.
			foreach(var layer in Layers)
			{
				layer.Opacity = value;
			}
			
			var graphics = Layers.SelectMany(layer => layer.AllImageBases().Select(im => im.Graphic)).Where(g => g != null);
			
			foreach(var graphic in graphics)
			{
				graphic.WindowOpacity = windowOpacity;
			}
		}
	}
	
	public IEnumerable<BravonexWindowLayer> Layers
	{
		get{ return transform.GetComponentsInChildren<BravonexWindowLayer>(); }
	}
	
	public override BravonexLayer AddLayer(string name, bool enabled)
	{
		var layer = this.AddLayer<BravonexWindowLayer>(name, enabled);
		layer.Opacity = windowOpacity;
		return layer;
	}
	
	public BravonexWindowLayer AddWindowLayer(string name, bool enabled)
	{
		var layer = this.AddLayer<BravonexWindowLayer>(name, enabled);
		layer.Opacity = windowOpacity;
		var camera = layer.GetComponent<Camera>();
		// MainCamera must be set before this runs, since both the rect and the texture come from
		// it.
		camera.rect = mainCamera.GetComponent<Camera>().rect;
		layer._Texture = mainCamera.Texture;
		return layer;
	}

	public override void Init()
	{
		gameObject.DestroyChildren();
		
		var mainLayer = AddWindowLayer(Utility.MainLayerName, true);
		mainLayer.Mainize();
	}
	
	public override void Load(Bravonex.Record.LayerSet layerSet, Bravonex.Class.ConstantValueTable table, Action onFinish)
	{
		foreach(var old in GetComponentsInChildren<BravonexLayer>()) old.DestorySelf();
		
		var synch = new Synchronize();
		BravonexLayer mainLayer = null;
		
		using(var members = synch.Start())
		{
			foreach(var layer in layerSet.List())
			{
				var window = AddWindowLayer(layer.Name, false);
				if(window.name == Utility.MainLayerName)
				{
					mainLayer = window;
				}

				foreach(var winRecord in layer.Windows)
				{
					var style = table.FindWindowStyle(winRecord.Style);
					ObjectModel.ImageInterface winImage = null;
					// Windows without a style image get a container but no Show call, so they add
					// no member to the group.
					if(style.Image != null)
					{
						var elem = table.FindImage(style.Image);
						winImage = ObjectModel.ImageFactory.Create(elem, ImageManager);
					}
					
					var sprAtrr = new SpriteAttribute(winRecord.Name, -1, window);
					
					var winObject = Prefab<BravonexTextContainer>.Create(winRecord.Name, window.gameObject);
					sprAtrr.Create(winObject);

					winObject.Style = style;

					if(winImage != null)
					{
						var counter = winObject.Show(winImage);
						counter.Skip();
						counter.AddCallBack(members.Add());
					}
				}
			}
		}
		
		// Unlike the base Load, this only promotes the main layer and does not call
		// EnableRendering on the layers.
		synch.AddCallback(() =>
		{
			if(mainLayer == null)
			{
				throw new System.Exception("No main layer.");
			}
			mainLayer.Mainize();
		});
		
		synch.AddCallback(onFinish);
	}
}
