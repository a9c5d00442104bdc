/*
 * Blurs a texture as a merge step. It downsamples the source to a quarter of its width and height,
 * runs the set number of four-tap passes with a growing offset, then blits the result to the
 * destination. The shader is looked up once per class; each instance creates its material on first
 * use.
 */
using System;
using UnityEngine;
using Bravonex.Lib.Asset;
using System.Xml.Linq;
using Bravonex.Helper;

namespace ObjectModel
{
	public class Blur : IMergeTexture
	{
		static Shader shader;
		int iterations;
		float blurSpread;
		Material material;

		public Blur(XElement e)
		{
			// The value attribute sets the pass count, 3 by default; 0 leaves only the downsample.
			this.iterations = e.AttributeInt("value", 3);
			this.blurSpread = 0.5f;
		}

		private static Shader GetShader()
		{
			if (null == Blur.shader) {
				Blur.shader = Shader.Find("Bravonex/BlurEffectConeTap");
			}

			return Blur.shader;
		}

		public String Identifier
		{
			get
			{
				return "Blur:" + this.iterations;
			}
		}

		protected Material Material
		{
			get
			{
				if (null == this.material) {
					this.material = new Material(Blur.GetShader());
				}
				return this.material;
			}
		}

		void Draw(Texture source, RenderTexture dest, float off)
		{
			Graphics.BlitMultiTap(source, dest, this.Material,
				new Vector2(-off, -off),
				new Vector2(-off, off),
				new Vector2(off, off),
				new Vector2(off, -off));
		}

		void FourTapCone(Texture source, RenderTexture dest, int iteration)
		{
			// The offset grows by blurSpread per pass: passes 0, 1 and 2 use 0.5, 1.0 and 1.5.
			Draw(source, dest, 0.5f + (iteration * blurSpread));
		}

		void DownSample4x(Texture source, RenderTexture dest)
		{
			Draw(source, dest, 1f);
		}

		void OnRenderImage(Texture source, RenderTexture destination)
		{
			var rtW = source.width / 4;
			var rtH = source.height / 4;
			var buffer = RenderTexture.GetTemporary(rtW, rtH, 0);
			DownSample4x(source, buffer);

			for (int i = 0; i < this.iterations; ++i) {
				var buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0);
				FourTapCone(buffer, buffer2, i);
				// Each pass renders into a new temporary and frees the previous one, so only the
				// latest buffer is held until the final blit.
				RenderTexture.ReleaseTemporary(buffer);
				buffer = buffer2;


			}
			Graphics.Blit(buffer, destination);
			RenderTexture.ReleaseTemporary(buffer);
		}

		public IAssetStorategy<MergedTexture.IMergeMethod> MergeStorategy()
		{
			var method = new TextureBlending.MergeMethod(this.OnRenderImage);
			return new TextureBlending(this.Identifier, method);
		}
	}
}
