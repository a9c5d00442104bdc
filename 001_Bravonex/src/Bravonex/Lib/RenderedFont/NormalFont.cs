/*
 * A font with no texture of its own, which exposes FontBase through the HogeFont interface by
 * forwarding each member. SubTexture is not overridden, so FontBuiltCallback subscribers receive
 * null.
 */
using System;
using UnityEngine;

namespace Bravonex.Lib.RenderedFont {
	public class NormalFont : FontBase,HogeFont {
		public NormalFont (Font font, int size, FontStyle style) : base(font, size, style) {
			;
		}

		void HogeFont.AddRequestChars(string chars) {
			this.AddRequestChars (chars);
		}

		CharAndInfo[] HogeFont.GetInfo(string chars) {
			return GetInfo (chars);
		}

		void HogeFont.WillRender () {
			WillRender ();
		}

		Font HogeFont.Font { get { return this.Font; } }
		int HogeFont.FontSize { get { return this.FontSize; } }
		FontStyle HogeFont.FontStyle { get { return this.FontStyle; } }

		event Action<Texture> HogeFont.FontBuiltCallback {
			add { this.FontBuiltCallback += value; }
			remove { this.FontBuiltCallback -= value; }
		}
	}
}
