/*
 * Declares an image description with a key, offsets and a scale. It can create an IImageController
 * under a parent GameObject or apply its properties to an existing one. Reserve and Load are
 * separate calls.
 */
using Bravonex;
using Bravonex.Lib.Asset;
using ObjectModel;
using UnityEngine;

namespace ObjectModel 
{
	public interface ImageInterface
	{
		string Key { get; }
		Vector2 Offset { get; }
		Vector2 PixelOffset { get; }
		Vector2 Scale { get; }

		void SetProperty (IImageController image);
		IImageController Create (GameObject parent);

		void Reserve ();
		void Load ();
	}
}
