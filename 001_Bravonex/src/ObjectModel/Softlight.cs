/*
 * Blends a texture with a color as a merge step by blitting through a shader set up with color,
 * brightness and contrast from XML. The shader is cached per class and the material per instance
 * on first use. Subclasses such as Hardlight override the shader lookup and the identifier prefix.
 */
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using System;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectModel
{
	/// <summary>
	/// ソフトライトで重ねる。
	/// </summary>
	public class Softlight : IMergeTexture
	{
		static Shader shader;
		Color color;
		float brightness;
		float contrast;
		Material material;

		/// <summary>
		/// ソフトライトもどきを生成する。
		/// </summary>
		public Softlight(XElement e)
		{
			var col = e.AttributeNNString("color");
			// The color attribute is required and must parse, or construction throws; brightness
			// and contrast default to 0.
			if (false == col.TryParse(out this.color)) {
				throw new Exception("Invalid color:" + col);
			}
			this.brightness = e.AttributeFloat("brightness", 0f);
			this.contrast = e.AttributeFloat("contrast", 0f);
		}

		protected virtual Shader GetShader()
		{
			if (Softlight.shader == null) {
				Softlight.shader = Shader.Find("Bravonex/Effect/Softlight");
			}

			return Softlight.shader;
		}

		/// <summary>
		/// 識別用テキスト
		/// </summary>
		protected virtual String _Identifier
		{
			get
			{
				return "Softlight";
			}
		}

		public String Identifier
		{
			get
			{
				// Joins the prefix, color code, brightness and contrast, so default settings end
				// in :0:0; float ToString follows the current culture.
				return this._Identifier + ":" + this.color.ToCode() + ":" + this.brightness.ToString() + ":" + this.contrast.ToString();
			}
		}

		private Material Material
		{
			get
			{
				if (null == this.material) {
					this.material = new Material(this.GetShader());
					this.material.SetColor("_Blend", this.color);
					this.material.SetFloat("_Brightness", this.brightness);
					this.material.SetFloat("_Contrast", this.contrast);
				}

				return this.material;
			}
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
