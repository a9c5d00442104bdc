/*
 * Parses hex color codes and forwards path checks to FileUtils.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Bravonex.Helper
{
internal static class StringExtensions
{
	public static bool TryParse(this string colorCode, out Color color)
	{
		// Accepts # with six hex digits (opaque) or eight (alpha first, as ToCode writes);
		// anything else, null included, returns false with a default Color.
		if (colorCode != null && Regex.IsMatch(colorCode, @"^#[a-fA-F0-9]{6}$|^#[a-fA-F0-9]{8}$"))
		{
			Func<int, byte> convert = i => Convert.ToByte(colorCode.Substring(i, 2), 16);
			
			switch (colorCode.Length)
			{
				case 7:
					color = new Color32(convert(1), convert(3), convert(5), 0xFF);
					return true;
					
				case 9:
					// #80FF0000 gives red with alpha 128.
					color = new Color32(convert(3), convert(5), convert(7), convert(1));
					return true;
					
				default:
					break;
			}
		}
		
		color = new Color();
		return false;
	}

	public static bool Exists(this string path)
	{
		return FileUtils.Exists(path);
	}

}



} // / namespace Bravonex.Helper
