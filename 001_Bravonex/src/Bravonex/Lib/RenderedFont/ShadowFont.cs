/*
 * Keeps a blurred copy of the font atlas as a shadow texture. On each render, the RenderTexture is
 * recreated if the atlas size changed. It is then refilled by downscaling the atlas to half size,
 * running two horizontal and two vertical three-tap passes through the ShadowRender shader, and
 * scaling the result back up. The shader material is created once and shared by all instances.
 */
using System;
using UnityEngine;

namespace Bravonex.Lib.RenderedFont {
	public class ShadowFont : FontBase, IRenderedFont {
		private float sigma;
		private RenderTexture subTexture;
		public override Texture SubTexture {
			get { return subTexture; }
		}

		protected override bool TextureSizeChanged (Vector2i newTexSize) {
			return subTexture == null || !newTexSize.Equals (new Vector2i (subTexture));
		}

		protected override void UpdateTextureSize (Vector2i newTexSize) {
			base.UpdateTextureSize (newTexSize);

			if (subTexture != null) {
				MonoBehaviour.Destroy (subTexture);
			}

			subTexture = new RenderTexture (newTexSize.x, newTexSize.y, 0, RenderTextureFormat.ARGB32);
			subTexture.Create ();
			FontTextureSetting (subTexture);
		}

		protected override void UpdateTexture () {
			base.UpdateTexture ();
			subTexture.DiscardContents ();
			Create(Font.material.mainTexture, subTexture, sigma);
		}

		public ShadowFont (Font font, int size, FontStyle style, float radius) : base(font, size, style) {
			this.sigma = radius;
		}


		static bool isNotSupported;
		private static Material material = null;
		private static void LoadShader () {
			// A missing shader throws on every call, because neither cache field gets set; an
			// unsupported shader is remembered, and blurring is skipped from then on.
			if (material != null || isNotSupported) {
				return;
			}

			// Support Check
			var shader = Shader.Find ("Bravonex/Lib/RenderedFont/ShadowRender");
			if (shader == null) {
				throw new Exception ("No shader: Bravonex/Lib/RenderedFont/ShadowRender");
			}

			if (shader.isSupported) {
				material = new Material (shader);
			} else {
				isNotSupported = true;
			}
		}

		private static void Create(Texture source, RenderTexture target, float sigma) {
			LoadShader ();
			if (isNotSupported) {
				return;
			}

			var offsetDir = new[] {
				Vector2.right,
				Vector2.zero,
				-Vector2.right
			};

			var offsetTop = new[] {
				Vector2.up,
				Vector2.zero,
				-Vector2.up
			};
			
			var tempColor = Color.clear;
			// The two side weights and the center weight sum to 1 (value + value + 1 - 2*value).
			// Sigma 1 gives side 0.25 and center 0.5, and the center stays non-negative only for
			// sigma up to √2.
			var value = sigma * sigma * 0.25f;

			tempColor.a = value;
			material.SetColor ("_SideColor", tempColor);

			tempColor.a = 1.0f - 2.0f * value;
			material.SetColor ("_CenterColor", tempColor);
			
			var filterMode = source.filterMode;
			// Bilinear sampling makes the half-size blit average neighbouring texels; the source's
			// own mode is restored at the end.
			source.filterMode = FilterMode.Bilinear;
			var rt = RenderTexture.GetTemporary (source.width/2, source.height/2);
			Graphics.Blit(source, rt);
			
			// Blur
			for (int i = 0; i < 2; i++) {
				var rtt = RenderTexture.GetTemporary (source.width / 2, source.height / 2);
				Graphics.BlitMultiTap (rt, rtt, material, offsetDir);
				RenderTexture.ReleaseTemporary (rt);
				// Each pass reads the previous result and writes a fresh temporary, then releases
				// the old one, so only one temporary is held between passes.
				rt = rtt;

			}

			// Blur
			for (int i = 0; i < 2; i++) {
				var rtt = RenderTexture.GetTemporary (source.width / 2, source.height / 2);
				Graphics.BlitMultiTap (rt, rtt, material, offsetTop);
				RenderTexture.ReleaseTemporary (rt);
				rt = rtt;
			}

			rt.filterMode = FilterMode.Bilinear;
			Graphics.Blit (rt, target);
			RenderTexture.ReleaseTemporary (rt);
			source.filterMode = filterMode;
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
