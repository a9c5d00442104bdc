/*
 * Base for XML-built effects: keeps the manager for subclasses and the name attribute, with an
 * empty Reserve and a Load that calls its completion callback at once unless overridden.
 */
using Bravonex.Helper;
using Bravonex.Layers;
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Bravonex.XML.Effect
{
	/// <summary>
	/// エフェクト基底クラス
	/// </summary>
	public class EffectBase
	{
		protected NovelManager manager;
		private String name;

		public EffectBase(XElement e, NovelManager manager)
		{
			this.manager = manager;
			this.name = e.AttributeStrictString("name");
		}

		public String Name { get { return this.name; } }

		/// <summary>
		/// 参照を保持する。
		/// </summary>
		public virtual void Reserve()
		{
		}

		/// <summary>
		/// データを読み込む。
		/// </summary>
		/// <param name="onFinish">読み込み完了時の間 呼ばれるべきメソッド</param>
		public virtual void Load(System.Action onFinish)
		{
			onFinish.Call();
		}
	}
}
