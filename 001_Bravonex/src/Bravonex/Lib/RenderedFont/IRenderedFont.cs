/*
 * Declares a font that takes requested characters as strings and returns CharAndInfo arrays for
 * them; it is prepared through WillRender and raises FontBuiltCallback with a Texture.
 */
using System;
using UnityEngine;

namespace Bravonex.Lib.RenderedFont
{
	public interface IRenderedFont
	{
		event Action<Texture> FontBuiltCallback;

		Font Font { get; }
		int FontSize { get; }
		FontStyle FontStyle { get; }
		Texture SubTexture { get; }

		void AddRequestChars (string chars);
		CharAndInfo[] GetInfo (string chars);
		void WillRender ();
	}
}
