/*
 * Reuses Softlight's attributes and material setup but uses a hardlight shader and identifier
 * prefix.
 */
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using System;
using System.Xml.Linq;
using UnityEngine;

namespace ObjectModel
{
	/// <summary>
	/// ハードライトで重ねる。
	/// </summary>
	public class Hardlight : Softlight
	{
		/// <summary>
		/// Hides the base static so each class caches its own shader; the override must read this
		/// field.
		/// </summary>
		static new Shader shader;

		public Hardlight(XElement e)
			: base(e)
		{
		}

		protected override Shader GetShader()
		{
			if (Hardlight.shader == null) {
				Hardlight.shader = Shader.Find("Bravonex/Effect/Hardlight");
			}

			return Hardlight.shader;
		}

		protected override String _Identifier
		{
			get
			{
				return "Hardlight";
			}
		}
	}
}
