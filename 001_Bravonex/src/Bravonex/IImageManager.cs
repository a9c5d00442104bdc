/*
 * Declares image manager settings: remote root, layer, screen size and ratio, and the host
 * GameObject.
 */
using UnityEngine;

namespace Bravonex {
	public interface IImageManager
	{
		string RemoteRoot { get; }

		int ImageLayer { get; }
		Vector2 SaturatedScreenSize { get; }
		float SaturatedScreenRatio { get; }

		GameObject gameObject { get; }
	}

}
