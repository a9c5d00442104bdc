/*
 * Declares a sprite controller that adds offset and scale, takes load callbacks, and offers
 * fade-in, fade-out and transition operations; each of these three returns an ICounter.
 */
using UnityEngine;
using ObjectModel;
using Bravonex.Helper;
using System;

namespace Bravonex
{
	public interface IImageController : SpriteInterface
	{
		Vector2 Offset { set; }
		Vector2 Scale { set; }

		void AddOnLoad (Action action);
		ICounter FadeIn ();
		ICounter FadeOut ();
		ICounter Transition (ImageInterface other);
	}
}
