using Bravonex.Helper;
using System;
using UnityEngine;

namespace Bravonex.XML.Effect
{
	/// <summary>
	/// 再生、ジャンプ、バックログに使うインターフェース
	/// </summary>
	public class StepEval
	{
		/// <summary>
		/// エフェクトを適用。
		/// </summary>
		public Func<BravonexLayer, ICounter> play;
		/// <summary>
		/// 進む
		/// </summary>
		public Action<Record.Layer> forward;
		/// <summary>
		/// 戻る
		/// </summary>
		public Action<Record.Layer> backward;
	}
}
