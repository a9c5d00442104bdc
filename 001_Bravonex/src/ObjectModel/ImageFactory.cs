/*
 * Builds image models from XML elements chosen by local name. Create handles five kinds with an
 * IImageManager, while CreateSpriteImage handles only "image" and "single" with a remote root. A
 * null element or the "#comment" name gives null, and any other name throws.
 */
using System.Xml.Linq;
using System;

namespace ObjectModel
{
public class ImageFactory
{
	public ImageFactory()
	{
	}
	
	public static ImageInterface Create(XElement e, Bravonex.IImageManager manager)
	{
		if (e==null) {
			return null;
		}
		switch (e.Name.LocalName) {
		case "image":
			return new Image(e, manager);
		case "single":
			return new Single(e, manager);
		case "anime":
			return new AnimeSprite(e, manager);
		// The element name "patcheryt" maps to the Patchryt model.
		case "patcheryt":
			return new Patchryt(e, manager);
		case "screen":
			return new ScreenImage(e, manager);
		case "#comment":
			return null;
		default:
			throw new Exception("Undefined image:"+e.Name);
		}
	}
	
	public static SpriteImageInterface CreateSpriteImage(XElement e, string remoteRoot)
	{
		if (e==null) {
			return null;
		}
		switch (e.Name.LocalName) {
		case "image":
			return new Image(e, remoteRoot);
		case "single":
			return new Single(e, remoteRoot);
		case "#comment":
			return null;
		default:
			throw new Exception("Undefined image:"+e.Name);
		}
	}
}
}
