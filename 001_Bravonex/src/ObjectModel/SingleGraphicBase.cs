/*
 * Adds an optional duration attribute to the positioned graphic base; it is null when the
 * attribute is absent.
 */
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using UnityEngine;
using System.Xml.Linq;

namespace ObjectModel
{
	/// <summary>
	/// 単一の絵の共通部分
	/// </summary>
	public abstract class SingleGraphicBase : Graphic
	{
		float? duration;

		public SingleGraphicBase(XElement e)
			: base(e)
		{
			this.duration = e.AttributeFloat("duration", default(float?));
		}

		public float? Duration { get { return this.duration; } }
	}
}
