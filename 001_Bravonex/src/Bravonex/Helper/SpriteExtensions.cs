/*
 * Measures a Sprite in pixels from its texture rect and world bounds.
 */
using UnityEngine;

namespace Bravonex.Helper
{
	internal static class SpriteExtensions
	{
		public static float PixelsToUnits(this Sprite sprite)
		{
			return sprite.rect.width / (sprite.bounds.extents.x * 2);
		}

		public static Vector2 Size(this Sprite sprite)
		{
			return new Vector2(sprite.rect.width, sprite.rect.height);
		}
		
		public static Rect Area(this Sprite sprite)
		{
			var area = sprite.rect;
			// Bounds center in pixels: a center of (0.5, 0) at 100 pixels per unit centers the
			// returned rect at (-50, 0).
			var position = (Vector2)sprite.bounds.center * sprite.PixelsToUnits();
			position.y = -position.y;
			area.center = -position;
			return area;
		}
	}
}
