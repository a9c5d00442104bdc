/*
 * Adds an optional crop rectangle, read from the crop attribute, to single graphics that
 * subclasses turn into sprites.
 */
using System.Xml.Linq;
using Bravonex.Helper;
using UnityEngine;

namespace ObjectModel
{
	/// <summary>
	/// 単一の画像クラス
	/// </summary>
	public abstract class SingleSpriteBase : SingleGraphicBase
	{
		Rect? crop;

		public SingleSpriteBase(XElement e)
			: base(e)
		{
			this.crop = e.AttributeRect("crop");
		}

		/// <summary>
		/// クロップ(切り抜き)。
		/// 未記載ならnull
		/// </summary>
		protected Rect ? Crop { get { return this.crop; } }
	}
}
