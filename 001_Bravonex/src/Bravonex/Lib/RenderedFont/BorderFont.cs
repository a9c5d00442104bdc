/*
 * A font that adds an outline texture on top of FontBase's glyph texture. When the atlas size
 * changes it recreates its own ARGB32 render texture. On each texture update it discards that
 * texture and redraws the outline from the font material's main texture with a multi-tap blit. The
 * shader material and its support state are static, so they are shared by all instances and looked
 * up once. The explicit interface members forward to FontBase.
 */
using System;
using System.Linq;

using UnityEngine;

using Bravonex.Helper;

namespace Bravonex.Lib.RenderedFont
{
	public class BorderFont : FontBase, IRenderedFont
	{

		public BorderFont (Font font, int size, FontStyle style, float thickness)
			: base(font, size, style)
		{
			this.thickness = thickness;
		}

		float thickness;

		static Material material = null;
		RenderTexture subTexture;
		public override Texture SubTexture {
			get {
				return subTexture;
			}
		}

		protected override bool TextureSizeChanged (Vector2i newTexSize)
		{
			// A new texture is needed when none exists yet or the requested size differs from the
			// current one.
			return subTexture == null || !newTexSize.Equals (new Vector2i (subTexture));
		}

		protected override void UpdateTextureSize (Vector2i newTexSize)
		{
			base.UpdateTextureSize (newTexSize);

			if (subTexture != null) {
				// The previous render texture is destroyed before it is replaced.
				UnityEngine.Object.Destroy (subTexture);
			}

			subTexture = new RenderTexture (newTexSize.x, newTexSize.y, 0, RenderTextureFormat.ARGB32);
			subTexture.Create ();

			FontTextureSetting (subTexture);
		}

		protected override void UpdateTexture ()
		{
			base.UpdateTexture ();

			// The old contents are discarded because the outline is redrawn completely.
			subTexture.DiscardContents ();

			Create (Font.material.mainTexture, subTexture, thickness);
		}


		/// <summary>
		/// 0 means not checked yet, 2 means supported with the material created, and -1 means
		/// unsupported, which makes Create a no-op.
		/// </summary>
		static int support;
		static void LoadShader ()
		{
			if (material != null || support < 0)
				return;

			var shader = Shader.Find ("Bravonex/Lib/RenderedFont/BorderRenderSimple");
			if (shader == null) {
				// This throws on each call while the shader is missing, because neither the
				// material nor support gets set.
				throw new Exception ("No shader: Bravonex/Lib/RenderedFont/BorderRenderSimple");
			}

			if (shader.isSupported) {
				support = 2;
				material = new Material (shader);
			} else {
				support = -1;
			}
		}

		static void Create (Texture source, RenderTexture target, float thickness)
		{
			LoadShader ();

			if (support < 0)
				return;

			switch (support) {
			// Two passes through a temporary at one third and two thirds of the thickness in four
			// directions.
			case 1: {
					var offs = new Vector2[] { Vector2.up, Vector2.right, -Vector2.up, -Vector2.right };
					var offs1 = offs.Select (off => off * (thickness * 0.3333f)).ToArray ();
					var offs2 = offs.Select (off => off * (thickness * 0.6667f)).ToArray ();

					var temp = RenderTexture.GetTemporary (target.width, target.height, 0, RenderTextureFormat.ARGB32);
					Graphics.BlitMultiTap (source, temp, material, offs1);
					Graphics.BlitMultiTap (temp, target, material, offs2);
					RenderTexture.ReleaseTemporary (temp);
				}
				break;
			case 2: {
					var offs = new Vector2[] {
						Vector2.up, Vector2.right, -Vector2.up, -Vector2.right
					};
					// One pass with four taps scaled by thickness: thickness 2 gives (0,2), (2,0),
					// (0,-2) and (-2,0).
					var offs2 = offs.Select (off => off * thickness).ToArray ();
					Graphics.BlitMultiTap (source, target, material, offs2);
				}
				break;
			}
		}

		#region 内部実装

		/// <summary>
		/// Explicit interface members that forward to the FontBase members of the same names.
		/// </summary>
		void IRenderedFont.AddRequestChars (string chars)
		{
			AddRequestChars (chars);
		}

		CharAndInfo[] IRenderedFont.GetInfo (string chars)
		{
			return GetInfo (chars);
		}

		void IRenderedFont.WillRender ()
		{
			WillRender ();
		}

		Font IRenderedFont.Font {
			get {
				return Font;
			}
		}

		int IRenderedFont.FontSize {
			get {
				return FontSize;
			}
		}

		FontStyle IRenderedFont.FontStyle {
			get {
				return FontStyle;
			}
		}

		event Action<Texture> IRenderedFont.FontBuiltCallback {
			add {
				FontBuiltCallback += value;
			}
			remove {
				FontBuiltCallback -= value;
			}
		}

		#endregion
	}
}
