/*
 * Gives a Texture's pixel size as a Vector2.
 */
using UnityEngine;

namespace Bravonex.Helper
{
	internal static class TextureExtensions
	{
		public static Vector2 Size(this Texture tex)
		{
			return new Vector2(tex.width, tex.height);
		}
	}
}
