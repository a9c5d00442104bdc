/*
 * Turns a Color into an alpha-first hex code, such as #FFFF0000 for opaque red, which is the
 * nine-character form StringExtensions.TryParse reads.
 */
using UnityEngine;

namespace Bravonex.Helper
{
internal static class ColorExtensions
{
	public static string ToCode(this Color color)
	{
		var r = Mathf.RoundToInt(color.r * 255);
		var g = Mathf.RoundToInt(color.g * 255);
		var b = Mathf.RoundToInt(color.b * 255);
		var a = Mathf.RoundToInt(color.a * 255);

		return string.Format("#{3:X2}{0:X2}{1:X2}{2:X2}", r, g, b, a);
	}
}

}
