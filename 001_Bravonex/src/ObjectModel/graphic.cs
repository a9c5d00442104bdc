/*
 * Base for image parts holding a pixel position read from x and y, default 0, with y negated: y 10
 * is stored as -10.
 */
using System.Xml.Linq;
using Bravonex.Helper;
using UnityEngine;

namespace ObjectModel
{
	/// <summary>
	/// 画像を構成するスプライト
	/// </summary>
	public class Graphic
	{
		Vector2 pixelPosition;

		protected Graphic()
		{
		}

		protected Graphic(XElement e)
		{
			this.pixelPosition.x = e.AttributeInt("x", 0);
			this.pixelPosition.y = -e.AttributeInt("y", 0);
		}

		protected Vector2 PixelPosition
		{
			get { return this.pixelPosition; }
		}
	}
}
