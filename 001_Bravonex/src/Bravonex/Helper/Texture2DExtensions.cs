/*
 * Estimates memory for loading a texture as width × height × bytes per pixel × 2, with 0 for
 * formats it does not list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bravonex.Helper
{
	/// <summary>
	/// List up textureFromat
	/// http://docs.unity3d.com/ScriptReference/TextureFormat.html
	/// </summary>
	internal static class Texture2DExtensions
	{
		public static long LoadSize(this Texture2D tex)
		{
			switch (tex.format)
			{
				case TextureFormat.RGBA32:
				case TextureFormat.ARGB32:
					// A 256×256 RGBA32 texture gives 524288.
					return tex.width * tex.height * 4 * 2;
					
				case TextureFormat.RGB24:
					return tex.width * tex.height * 3 * 2;
					
				default:
					return 0;
			}
		}
	}
}
