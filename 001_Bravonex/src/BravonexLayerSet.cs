/*
 * Owns a set of layer children and hands the main layer's render texture to a BravonexMainScreen.
 * Layers are found by child name, and a fixed name marks the main one. Load replaces the current
 * layers with ones built from a record and starts each sprite's image with its transition skipped.
 * After every image has reported through the Synchronize group, it enables rendering on all layers
 * and promotes the main one, then calls onFinish.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using Bravonex;
using Bravonex.Helper;

public class BravonexLayerSet : BravonexBehaviour, Bravonex.Prefabable
{
	BravonexMainScreen target;  //メインのリソースの格納先
	RenderTexture screen;
	
	public BravonexMainScreen Target
	{
		get{ return target;}
		set{ target = value;}
	}
	
	public RenderTexture Screen
	{
		// The texture reaches the target only if a target is already assigned.
		set
		{
			screen = value;
			if(target != null)
			{
				target.InitMainTexture(screen, TextureSize);
			}
		}
	}
	
	public Vector2 Resolution{get;set;}
	public Vector2 TextureSize{get;set;}
	
	public BravonexLayer MainLayer()
	{
		return FindLayer(Utility.MainLayerName);
	}

	public BravonexLayer FindLayer(string name)
	{
		// A null name resolves to the main layer.
		name = name ?? Utility.MainLayerName;
		var obj = transform.FindChild(name);
		return obj != null ? obj.GetComponent<BravonexLayer>(): null;
	}
	
	protected Type AddLayer<Type>(string name, bool enabled) where Type : BravonexLayer
	{
		if(!Utility.IsStrictString(name))
		{
			throw new System.Exception("Invalid layerset name:" + name);
		}
		
		var layer = Prefab<Type>.Create(name, gameObject);
		// The sizes must be set before Init, because Init builds the render texture from
		// TextureSize.
		layer.GetComponent<Camera>().enabled = enabled;
		layer.CameraSize = Resolution;
		layer.TextureSize = TextureSize;
		layer.Init(this);
		
		return layer;
	}
	
	public virtual BravonexLayer AddLayer(string name, bool enabled)
	{
		return this.AddLayer<BravonexLayer>(name, enabled);
	}

	public virtual void Load(Bravonex.Record.LayerSet layerSet, Bravonex.Class.ConstantValueTable table, Action onFinish)
	{
		// Loading replaces all existing layers; they are renamed at once, so the new ones are found by name this frame.
		foreach(var old in GetComponentsInChildren<BravonexLayer>()) old.DestorySelf();
		
		var synch = new Synchronize();
		BravonexLayer mainLayer = null;
		
		using(var members = synch.Start())
		{
			foreach(var layer in layerSet.List())
			{
				var bravonexLayer = AddLayer(layer.Name, false);
				if(bravonexLayer.name == Utility.MainLayerName)
				{
					mainLayer = bravonexLayer;
				}
				
				foreach(var sprite in layer.Sprites)
				{
					// Record sorting indices are tripled, so index 2 becomes 6.
					var sprAtrr = new SpriteAttribute(sprite.Name, sprite.SortingIndex * 3, bravonexLayer);
					sprAtrr.Origin = sprite.Origin;
					sprite.WriteTo(sprAtrr.Variables);
					
					var image = ObjectModel.ImageFactory.Create(sprite.Image, ImageManager);
					if(image != null)
					{
						var counter = sprAtrr.Show(image);
						counter.Skip();
						// Each shown image adds one member to the group, so the callbacks below
						// wait for all of them.
						counter.AddCallBack(members.Add());
					}
				}
			}
		}
		
		mainLayer.Texture.filterMode = FilterMode.Bilinear;
		
		// Callbacks run in the order added: rendering is enabled and the main layer promoted
		// before onFinish.
		synch.AddCallback(() =>
		{
			if(mainLayer == null)
			{
				throw new System.Exception("No main layer.");
			}
			
			foreach(var layer in GetComponentsInChildren<BravonexLayer>())
			{
				layer.EnableRendering();
			}
			mainLayer.Mainize();
			mainLayer.EnableRendering();
		});
		
		synch.AddCallback(onFinish);
	}

	public virtual void Init()
	{
		gameObject.DestroyChildren();
		

		var mainLayer = AddLayer(Utility.MainLayerName, true);
		mainLayer.Texture.filterMode = FilterMode.Bilinear;
		mainLayer.Mainize();
	}

	public void OnCreate()
	{
	}
}
