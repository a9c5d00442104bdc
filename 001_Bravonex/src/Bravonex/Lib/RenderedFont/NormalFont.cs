/*
 * A font with no texture of its own, which exposes FontBase through the IRenderedFont interface by
 * forwarding each member. SubTexture is not overridden, so FontBuiltCallback subscribers receive
 * null.
 */
using System;
using UnityEngine;

namespace Bravonex.Lib.RenderedFont {
	public class NormalFont : FontBase,IRenderedFont {
		public NormalFont (Font font, int size, FontStyle style) : base(font, size, style) {
			;
		}

		void IRenderedFont.AddRequestChars(string chars) {
			this.AddRequestChars (chars);
		}

		CharAndInfo[] IRenderedFont.GetInfo(string chars) {
			return GetInfo (chars);
		}

		void IRenderedFont.WillRender () {
			WillRender ();
		}

		Font IRenderedFont.Font { get { return this.Font; } }
		int IRenderedFont.FontSize { get { return this.FontSize; } }
		FontStyle IRenderedFont.FontStyle { get { return this.FontStyle; } }

		event Action<Texture> IRenderedFont.FontBuiltCallback {
			add { this.FontBuiltCallback += value; }
			remove { this.FontBuiltCallback -= value; }
		}
	}
}
