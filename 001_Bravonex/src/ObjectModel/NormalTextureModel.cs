/*
 * Supplies a picture's texture as a merge step placed at the element's pixel position.
 */
using System;
using System.Xml.Linq;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using UnityEngine;

namespace ObjectModel
{
	/// <summary>
	/// Normal画像クラス
	/// </summary>
	public class NormalTextureModel : SingleGraphicBase, IMergeTexture
	{
		IAssetStorategy<UnityEngine.Texture2D> storategy;

		public NormalTextureModel(XElement e, String remoteRoot)
			: base(e)
		{
			this.storategy = Bravonex.Asset.CreateTexture.New(remoteRoot, e.AttributeNNString("src"));
		}

		public IAssetStorategy<MergedTexture.IMergeMethod> MergeStorategy()
		{
			// PixelPosition already holds y negated, so negating again restores the XML value: y
			// 20 is stored as -20 and passed as 20.
			var position = new Vector2(this.PixelPosition.x, -this.PixelPosition.y);
			return new MergingTexture(this.storategy, position);
		}
	}
}
