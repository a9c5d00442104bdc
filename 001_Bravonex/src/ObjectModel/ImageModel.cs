/*
 * Image models read from XML. BaseImage holds the key and the offset and scale attributes, and
 * each subclass builds asset factories from its child graphic elements and creates the matching
 * controller prefab under a parent. Reserve starts downloads through the factories, and Load
 * creates the assets. Image, Single and Patchryt require exactly one child graphic. AnimeSprite
 * combines its frames into one sprite-array factory with a duration per frame, and ScreenImage
 * keeps every graphic it reads.
 */
using System;
using System.Xml.Linq;
using UnityEngine;
using System.Linq;
using Bravonex.Lib.Asset;
using Bravonex;
using Bravonex.Helper;

namespace ObjectModel
{
public class AnimeSprite : BaseImage, ImageInterface
{
	/// <summary>
	/// Element-level duration, used for any frame without its own.
	/// </summary>
	private float? duration;
	private float[] durations;
	private AssetFactory<Sprite[]> factory;
	
	public AnimeSprite(XElement e, IImageManager manager) : base(e)
	{
		duration = e.AttributeFloat("duration", default(float?));
		
		// image
		var items = GraphicFactory.CreateGraphics(this, e.Elements(), manager.RemoteRoot);
		durations = items.Select(spr => {
			// A frame's own duration wins, otherwise the element's; if neither is set,
			// construction throws.
			float? result = spr.Duration.HasValue ? spr.Duration : duration;
			if (!result.HasValue) {
				throw new Exception("There is sprite without duraiton in "+Key);
			}
			// Stored scaled by 0.001, so 250 becomes 0.25.
			return result.Value * 0.001f;
		}).ToArray();
		
		// The sprite set and durations are both built from items in the same order, so entry i of
		// each describes the same frame.
		var storategy = new SpriteSet(items.Select(spr => spr.Storategy));
		factory = BravonexAssetCache.Instance.CreateFactoryByStorategy<Sprite[]>(storategy);
	}
	
	public IImageController Create(GameObject parent)
	{
		var image = Prefab<BravonexAnimeSpriteImage>.Create(Key, parent);
		// The model is assigned before SetProperty and Create run on the controller.
		image.model = this;
		SetProperty(image);
		image.Create(factory, durations);
		return image;
	}
	public void Reserve() {
		factory.Download(false,null,null);
	}
	public void Load() {
		factory.Create();
	}

	/// <summary>
	/// The explicit interface members below forward to the BaseImage properties; the other image
	/// classes repeat this pattern.
	/// </summary>
	string ImageInterface.Key {get{return Key;}}
	Vector2 ImageInterface.Offset {get{return Offset;}}
	Vector2 ImageInterface.PixelOffset {get{return PixelOffset;}}
	Vector2 ImageInterface.Scale {get{return Scale;}}
}

public class BaseImage
{
	private string key;
	private Vector2 pixelOffset;
	private Vector2 scale;
	
	public BaseImage(XElement e)
	{
		key = e.AttributeStrictString("key");
		pixelOffset.x = e.AttributeInt("offsetx", 0);
		// Y is negated, so offsety 5 gives a pixel offset of -5.
		pixelOffset.y = -e.AttributeInt("offsety", 0);// y-coordin invert
		scale.x = e.AttributeFloat ("scalex", 1.0f);
		scale.y = e.AttributeFloat ("scaley", 1.0f);
	}
	public string Key {
		get {
			return key;
		}
	}
	public Vector2 Offset {
		get {
			// Example: with a PixelsToUnits of 100, a pixel offset of (50, -20) gives (0.5, -0.2).
			return PixelOffset / Utility.PixelsToUnits;
		}
	}
	public Vector2 PixelOffset {
		get {
			return pixelOffset;
		}
	}
	public Vector2 Scale {
		get {
			return scale;
		}
	}
	/// <summary>
	/// Passes the offset in units, not pixels, along with the scale to the controller.
	/// </summary>
	public virtual void SetProperty (IImageController image)
	{
		image.Offset = Offset;
		image.Scale = Scale;
	}
}

public class Image : BaseImage, ImageInterface, SpriteImageInterface
{
	private AssetFactory<Sprite> factory;
	
	public Image(XElement e, IImageManager manager) : base(e)
	{
		Init(e, manager.RemoteRoot);
	}
	public Image(XElement e, string remoteRoot) : base(e)
	{
		Init(e, remoteRoot);
	}
	/// <summary>
	/// Shared by both constructors, so the manager form and the remote-root form build the same
	/// factory.
	/// </summary>
	private void Init(XElement e, string remoteRoot)
	{
		// image
		var results = GraphicFactory.CreateGraphics(this, e.Elements(), remoteRoot);
		// Count() enumerates results and First() enumerates it again.
		if (results.Count()==1) {
			factory = results.First().SpriteFactory;
		}
		else {
			// Zero graphics or more than one throws, and the key is included in the message.
			throw new UnityException("image:"+Key+" must has just only one graphic.");
		}
	}
	public IImageController Create(GameObject parent)
	{
		var image = Prefab<BravonexGenericImage>.Create(Key, parent);
		SetProperty(image);
		image.Create(factory);
		return image;
	}
	
	public void Reserve() {
		factory.Download(false,null,null);
	}
	public void Load() {
		factory.Create();
	}
	public AssetFactory<Sprite> SpriteAsset {get {return factory;}}
	
	string ImageInterface.Key {get{return Key;}}
	Vector2 ImageInterface.Offset {get{return Offset;}}
	Vector2 ImageInterface.PixelOffset {get{return PixelOffset;}}
	Vector2 ImageInterface.Scale {get{return Scale;}}
}

public class Patchryt : BaseImage, ImageInterface
{
	private Vector2 originalSize;
	private int offset;
	private AssetFactory<Sprite> factory;

	public Patchryt(XElement e, IImageManager manager) : base(e)
	{
		originalSize.x = e.AttributeInt("sizex");
		originalSize.y = e.AttributeInt("sizey");
		offset = e.AttributeInt("offset");

		// image
		var results = GraphicFactory.CreateGraphics(this, e.Elements(), manager.RemoteRoot);
		if (results.Count()==1) {
			factory = results.First().SpriteFactory;
		}
		else {
			throw new UnityException("patcheryt:"+Key+" must has just only one graphic.");
		}
	}
	public IImageController Create(GameObject parent)
	{
		var image = Prefab<BravonexBackImage>.Create(Key, parent);
		SetProperty(image);
		// Unlike Image, this passes the size and offset attributes to the controller with the
		// factory.
		image.Create(factory, originalSize, offset);
		return image;
	}
	public void Reserve() {
		factory.Download(false,null,null);
	}
	public void Load() {
		factory.Create();
	}
	
	string ImageInterface.Key {get{return Key;}}
	Vector2 ImageInterface.Offset {get{return Offset;}}
	Vector2 ImageInterface.PixelOffset {get{return PixelOffset;}}
	Vector2 ImageInterface.Scale {get{return Scale;}}
}

/// <summary>
/// Screen image is floating image for screen representation
/// It behaves like general background image.
/// </summary>
public class ScreenImage : BaseImage, ImageInterface
{
	private ISpriteGraphic[] graphics;
	
	public ScreenImage (XElement e, IImageManager manager) : base(e)
	{
		// image
		graphics = GraphicFactory.CreateGraphics(this, e.Elements(), manager.RemoteRoot).ToArray();
	}
	
	public ISpriteGraphic[] Graphics {
		get {
			return graphics;
		}
	}
	
	public IImageController Create (GameObject parent)
	{
		// No SetProperty call here; the controller receives the key and this model itself.
		var image = Prefab<BravonexScreenImage>.Create(Key, parent);
		image.Create(Key, this);
		return image;
	}
	public void Reserve() {
		foreach (var g in graphics) {
			g.SpriteFactory.Download(false,null,null);
		}
	}
	public void Load() {
		foreach (var g in graphics) {
			g.SpriteFactory.Create();
		}
	}

	
	string ImageInterface.Key {get{return Key;}}
	Vector2 ImageInterface.Offset {get{return Offset;}}
	Vector2 ImageInterface.PixelOffset {get{return PixelOffset;}}
	Vector2 ImageInterface.Scale {get{return Scale;}}
}

public class Single : BaseImage, ImageInterface, SpriteImageInterface
{
	private AssetFactory<Sprite> factory;
	
	public Single(XElement e, IImageManager manager) : base(e)
	{
		Init(e, manager.RemoteRoot);
	}
	public Single(XElement e, string remoteRoot) : base(e)
	{
		Init(e, remoteRoot);
	}
	private void Init(XElement e, string remoteRoot)
	{
		// image
		var results = GraphicFactory.CreateGraphics(this, e.Elements(), remoteRoot);
		if (results.Count()==1) {
			factory = results.First().SpriteFactory;
		}
		else {
			throw new UnityException("single:"+Key+" must has just only one graphic.");
		}
	}
	
	public IImageController Create(GameObject parent)
	{
		// Apart from this prefab type, Single is built and loaded the same way as Image.
		var image = Prefab<BravonexActorImage>.Create(Key, parent);
		SetProperty(image);
		image.Create(factory);
		return image;
	}
	
	public void Reserve() {
		factory.Download(false,null,null);
	}
	public void Load() {
		factory.Create();
	}
	
	public AssetFactory<Sprite> SpriteAsset {get {return factory;}}

	
	string ImageInterface.Key {get{return Key;}}
	Vector2 ImageInterface.Offset {get{return Offset;}}
	Vector2 ImageInterface.PixelOffset {get{return PixelOffset;}}
	Vector2 ImageInterface.Scale {get{return Scale;}}
}


}
