/*
 * Declares write-only position, color, opacity, transition progress and index settings for a
 * graphic.
 */
using UnityEngine;

namespace Bravonex
{
	public interface IGraphicController
	{
		Vector2 Position { set; }
		Color Color { set; }
		float FadeOpacity { set; }
		float TransProgress { set; }
		float WindowOpacity { set; }
		int Index { set; }
	}
}
