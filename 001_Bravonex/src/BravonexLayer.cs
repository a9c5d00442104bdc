/*
 * A layer camera keeps named SpriteAttribute objects in a dictionary and finds BravonexImage and
 * text-container children through the transform hierarchy, treating frozen ones as absent. Init
 * links it to its parent set, gives it a coordinate from a shared counter and builds its render
 * texture. EnableRendering switches the camera on for a few frames, and OnPostRender counts them
 * down and switches it off again, so the texture is only redrawn on request. Mainize makes the
 * layer the set's visible screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Linq;
using System.Linq;
using System;
using Bravonex;
using Bravonex.Helper;

/// <summary>
/// A camera layer that renders its sprites and images into its own render texture; layers are
/// children of a BravonexLayerSet.
/// </summary>
public class BravonexLayer : BravonexRenderCamera
{
	/// <summary>
	/// -1 marks an unassigned coordinate, and SetCoord draws from indexCounter only while it is
	/// negative.
	/// </summary>
	int coord = -1;
	private int Coord
	{
		get{ return coord;}
		set
		{
			coord = value;
			gameObject.transform.AssignZ(coord+100);
		}
	}
	private Vector2 textureSize;
	public Vector2 TextureSize
	{
		get{ return textureSize;}
		set{ textureSize = value;}
	}
	
	int renderFrames;
	Dictionary<string, SpriteAttribute> objects;
	Dictionary<string, Bravonex.Helper.ActionVariables> sprites;
	
	BravonexLayerSet parent;
	public BravonexLayerSet Parent
	{
		get{ return parent;}
		protected set{ parent = value;}
	}
	
	Bravonex.IEffectController effect;
	
	public virtual float Opacity
	{
		get{ return 1.0f;}
		set{ ; }
	}
	
	/// <summary>
	/// Static, so it is shared by every layer instance and coordinates keep rising across layer
	/// sets and reloads.
	/// </summary>
	static int indexCounter = 0;
	
	public Type AddEffect<Type>() where Type: MonoBehaviour, Bravonex.IEffectController
	{
		// Only one effect is kept, and adding another destroys the previous controller first.
		if(effect != null)
		{
			effect.DestroySelf();
		}
		
		var component = gameObject.AddComponent<Type>();
		
		this.effect = component;

		return component;
	}
	
	public void CreateRenderTexture()
	{
		CreateRenderTexture(FilterMode.Point);
	}
	
	public void CreateRenderTexture(FilterMode filterMode)
	{
		CreateTexture(TextureSize);
		GetComponent<Camera>().targetTexture.filterMode = filterMode;
	}
	
	IEnumerable<Bravonex.SpriteInterface> AllSprites()
	{
		return objects.Values.Cast<Bravonex.SpriteInterface>().Concat(AllImages().Cast<Bravonex.SpriteInterface>());
	}
	
	public IEnumerable<BravonexImage> AllImages()
	{
		return transform.GetComponentsInChildren<BravonexImage>().Where(spr => !spr.Freezed);
	}
	
	public IEnumerable<BravonexImageBase> AllImageBases()
	{
		return transform.GetComponentsInChildren<BravonexImageBase>().Where(spr => !spr.Freezed);
	}
	
	void EachSprite(Action<Bravonex.SpriteInterface> function)
	{
		foreach(var spr in objects.Values)
		{
			function(spr);
		}
		
		var images = transform.GetComponentsInChildren<BravonexImage>();
		
		foreach(var spr in images.Where(spr => !spr.Freezed))
		{
			function(spr);
		}
	}
	
	public Bravonex.SpriteInterface FindSprite(string name)
	{
		SpriteAttribute attribute;
		if(objects.TryGetValue(name, out attribute))
		{
			return attribute;
		}
		
		{
			var image = transform.GetComponentsInChildren<BravonexImage>().FirstOrDefault(spr => spr.Name == name && !spr.Freezed);
			if(image != null) { return image; }
		}
		
		{
			var container = transform.GetComponentsInChildren<BravonexTextContainer>().FirstOrDefault(text => text.Name == name && !text.Freezed);
			if(container != null) { return container; }
		}
		return null;
	}
	
	public void AddSprite(SpriteAttribute sprite)
	{
		// Names must be unique across dictionary sprites, unfrozen images and unfrozen text
		// containers.
		if(FindSprite(sprite.Name) != null)
		{
			throw new System.Exception("Found duplicate named layers:" + sprite.Name);
		}
		
		// New sprites go on top of others with the same Index. For example, existing sorting
		// indices 0 and 1 give 2, and with no match the sprite gets 0. Text containers are not
		// counted here.
		var sprites = AllSprites().Where(spr => spr.Index == sprite.Index).ToList();
		if(sprites.Count == 0)
		{
			sprite.SortingIndex = 0;
		}
		else
		{
			var max = sprites.Select(spr=>spr.SortingIndex).Max();
			sprite.SortingIndex = max + 1;
		}
		
		objects.Add(sprite.Name, sprite);
		
		// Variables are registered once per name and remove themselves from this table when freed.
		if(!this.sprites.ContainsKey(sprite.Variables.Name))
		{
			var _name = sprite.Variables.Name;
			this.sprites.Add(_name, sprite.Variables);
			sprite.Variables.AddOnFree(()=>
			{
				this.sprites.Remove(_name);
			});
		}
	}
	
	public void AddImage(BravonexImage image)
	{
		image.transform.parent = this.transform;
		// Assigning the property to itself runs its setter again now that the image is under this
		// layer.
		image.SortingIndex = image.SortingIndex;
	}
	
	public void RemoveSprite(SpriteAttribute sprite)
	{
		objects.Remove(sprite.Name);
	}
	
	public virtual void Mainize()
	{
		name = Utility.MainLayerName;
		var camera = GetComponent<Camera>();
		camera.backgroundColor = Color.black;
		camera.enabled = true;
		
		Parent.Screen = camera.targetTexture;
	}
	
	protected void SetCoord()
	{
		if(coord < 0)
		{
			Coord = indexCounter++;
		}
	}
	
	public void Init(BravonexLayerSet parent)
	{
		this.parent = parent;
		SetCoord();
		CreateRenderTexture();
	}
	
	public void DestorySelf()
	{
		// Renamed at once because Destroy only takes effect at the end of the frame, and FindLayer
		// must not match this object in the meantime.
		name = "__trashed__";
		BravonexBehaviour.Destroy(gameObject);
	}

	public void EnableRendering()
	{
		if(Texture != null)
		{
			GetComponent<Camera>().enabled = true;
		}
		
		// The camera renders seven frames: six post-renders count 6 down to 0, and the seventh
		// switches it off.
		renderFrames = 6;
	}
	
	protected override void Awake()
	{
		base.Awake();
		objects = new Dictionary<string, SpriteAttribute>();
		sprites = new Dictionary<string, ActionVariables>();
	}
	
	void OnPostRender()
	{
		if(Texture != null)
		{
			if(renderFrames > 0)
			{
				--renderFrames;
			}
			else
			{
				GetComponent<Camera>().enabled = false;
			}
		}
	}
	
	protected override void OnDestroy()
	{
		// Detaches the variables from each tracked sprite before the base teardown runs.
		foreach(var spr in objects.Values)
		{
			spr.Variables = null;
		}
		
		base.OnDestroy();
	}
}
