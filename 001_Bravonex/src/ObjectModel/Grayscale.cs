/*
 * Converts a texture to grayscale as a merge step by blitting through a shader that receives the
 * inverse of each channel's gamma. The XML form reads rgamma, ggamma and bgamma, each 1 by
 * default. The parameterless form uses gammas of 1.3, 1.1 and 1.
 */
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using System;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectModel
{
	public class Grayscale : IMergeTexture
	{
		static Shader shader;
		Vector4 gamma;
		Material material;

		public Grayscale()
		{
			this.gamma.x = 1f / 1.3f;
			this.gamma.y = 1f / 1.1f;
			this.gamma.z = 1f / 1f;
			this.gamma.w = 1f;
		}

		public Grayscale(XElement e)
		{
			// Stored as 1/gamma, so rgamma 2 becomes 0.5; an attribute of 0 gives infinity.
			this.gamma.x = 1f / e.AttributeFloat("rgamma", 1f);
			this.gamma.y = 1f / e.AttributeFloat("ggamma", 1f);
			this.gamma.z = 1f / e.AttributeFloat("bgamma", 1f);
			this.gamma.w = 1f;
		}

		private static Shader GetShader()
		{
			if (null == Grayscale.shader) {
				Grayscale.shader = Shader.Find("Bravonex/Effect/Grayscale");
			}

			return Grayscale.shader;
		}

		public String Identifier
		{
			get
			{
				// The identifier is built from the inverted values, so instances with equal gammas
				// produce the same string.
				return "Grayscale:" + this.gamma.x + ":" + this.gamma.y + ":" + this.gamma.z;
			}
		}

		private Material Material
		{
			get
			{
				if (null == this.material) {
					this.material = new Material(Grayscale.GetShader());
					this.material.SetVector("_GammaInverse", this.gamma);
				}

				return this.material;
			}
		}

		public Action<Texture, RenderTexture> Blend()
		{
			return delegate(Texture source, RenderTexture dest) {
				Graphics.Blit(source, dest, this.Material);
			};
		}

		public IAssetStorategy<MergedTexture.IMergeMethod> MergeStorategy()
		{
			var method = new TextureBlending.MergeMethod(
				delegate(Texture source, RenderTexture dest) {
					Graphics.Blit(source, dest, this.Material);
				});

			return new TextureBlending(this.Identifier, method);
		}
	}
}
