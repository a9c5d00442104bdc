/*
 * Feeds requested characters into a Unity dynamic font and re-renders whenever that font's atlas
 * texture is rebuilt. Callers queue text with AddRequestChars and then call WillRender. WillRender
 * asks Unity to add those glyphs and schedules a render through BravonexFontRenderer when the
 * atlas grew or on the first call. The renderer later calls Render, which lets a subclass resize
 * and refill its own texture and then passes SubTexture to FontBuiltCallback subscribers.
 */
using System;
using System.Linq;
using UnityEngine;
using Bravonex.Helper;

namespace Bravonex.Lib.RenderedFont {
	public abstract class FontBase {
		private Font originalFont;
		private int fontSize;
		private FontStyle fontStyle;
		private string requestChars;
		/// <summary>
		/// True from construction until the first WillRender, so the first call always schedules a
		/// render even when no glyph was added.
		/// </summary>
		private bool isInitialized;

		private Action<Texture> fontBuiltCallback;
		public event Action<Texture> FontBuiltCallback;

		public FontBase(Font originalFont, int size, FontStyle style) {
			this.originalFont = originalFont;
			fontSize = size;
			fontStyle = style;
			requestChars = string.Empty;
			isInitialized = true;

			// textureRebuilt is a static event raised for every font, so the handler compares
			// against its own font; Dispose removes this subscription.
			Font.textureRebuilt += HandletextureRebuilt;
			BravonexFontRenderer.Instance.AddFont (this);
		}

		public void Dispose () {
			Font.textureRebuilt -= HandletextureRebuilt;
		}

		public Font Font { get { return originalFont; } }
		public int FontSize { get { return fontSize; } }
		public FontStyle FontStyle { get { return fontStyle; } }

		public virtual Texture SubTexture { get { return null; } }

		public void AddRequestChars (string chars) {
			requestChars += chars;
		}

		private CharAndInfo _GetInfo (char ch) {
			var info = new CharAndInfo ();
			info.ch = ch;
			bool result = originalFont.GetCharacterInfo (info.ch, out info._info, fontSize, fontStyle);
			if (!result) {
				Debug.LogWarning ("Cannot find char:" + info.ch + " in " + string.Join (",", originalFont.fontNames));
			}

			return info;
		}

		public CharAndInfo[] GetInfo (string chars) {
			return chars.Select(ch => _GetInfo(ch)).ToArray();
		}

		private bool RebuildChatacters (string reqestString) {
			var oldLength = originalFont.characterInfo.Length;
			originalFont.RequestCharactersInTexture (reqestString, fontSize, fontStyle);
			// A changed characterInfo count is taken as the sign that new glyphs entered the
			// atlas; for example, 40 entries before and 43 after returns true.
			return oldLength != originalFont.characterInfo.Length;
		}

		protected void FontTextureSetting (Texture tex) {
			tex.filterMode = FilterMode.Bilinear;
			tex.wrapMode = TextureWrapMode.Clamp;
		}

		protected struct Vector2i {
			public Vector2i(Texture tex) {
				this.x = tex.width;
				this.y = tex.height;
			}

			public int x;
			public int y;

			public override bool Equals(object obj) {
				var v2 = (Vector2i)obj;
				return x == v2.x && y == v2.y;
			}

			public override int GetHashCode() {
				return x.GetHashCode () ^ y.GetHashCode ();
			}
		}

		protected virtual bool TextureSizeChanged (Vector2i newTexSize) {
			return false;
		}

		protected virtual void UpdateTextureSize (Vector2i newTexSize) {
			;
		}

		protected virtual void UpdateTexture () {
			;
		}

		private void HandletextureRebuilt (Font obj) {
			if (obj == originalFont) {
				BravonexFontRenderer.Instance.RenderFont (this);
			}
		}

		public void WillRender() {
			bool needTextureUpdated = RebuildChatacters (requestChars);
			requestChars = string.Empty;

			if (isInitialized || needTextureUpdated) {
				BravonexFontRenderer.Instance.RenderFont (this);
			}
			isInitialized = false;
		}

		public void Render () {
			var newSize = new Vector2i (originalFont.material.mainTexture);
			// A zero-sized atlas equals default(Vector2i), so the resize is skipped and subclasses
			// never allocate a 0x0 texture.
			if (!newSize.Equals (default(Vector2i)) && TextureSizeChanged (newSize)) {
				UpdateTextureSize (newSize);
			}

			UpdateTexture ();

			FontBuiltCallback.Call (SubTexture);
		}
	}
}
