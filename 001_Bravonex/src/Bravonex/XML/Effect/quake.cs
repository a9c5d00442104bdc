/*
 * Shakes a layer by adding a move effect and driving its position with a cyclic counter. Each
 * cycle picks a new target roughly opposite the last one and moves linearly from the old target to
 * the new. On finish, the offset is zeroed and the move effect removed.
 */
using Bravonex.Helper;
using Bravonex.Layers;
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Bravonex.XML.Effect
{
	/// <summary>
	/// 地震。
	/// </summary>
	public class Quake : EffectBase, EffectInterface
	{
		float amp;
		float freq;
		float range;

		public Quake(XElement e, NovelManager manager)
			:base(e, manager)
		{
			this.amp = e.AttributeFloat("amplitude", 6f);
			// Range is given in degrees and kept in radians, so 90 becomes about 1.571.
			this.range = e.AttributeFloat("range", 90f) * Mathf.Deg2Rad;
			this.freq = e.AttributeFloat("frequency", 1f);
		}

		Bravonex.Helper.ICounter Start(BravonexLayer layer)
		{
			BravonexMove move = layer.AddEffect<BravonexMove>();
			//ループ系
			CyclicCounter counter = new CyclicCounter();

			//0->1 で1回 位置移動するように
			counter.Frequency = this.freq * 0.5f;

			//揺れ方向
			float rad = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
			Vector2 startFrom = Vector2.zero;
			Vector2 goTo = Vector2.zero;

			counter.CallFrontInner = delegate {
				//揺れ先の方向
				startFrom = goTo;
				//的外れの角度
				rad += Mathf.PI - this.range * (UnityEngine.Random.value - 0.5f);
				//揺れ先
				goTo = this.amp * new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
			};

			counter.CallUpdate = delegate(float t) {
				move.Position = Vector2.Lerp(startFrom, goTo, t);
			};

			counter.CallBack = delegate {
				move.Position = Vector2.zero;
				move.DestroySelf();
			};

			return counter;
		}

		public StepEval Eval(Record.Layer layer)
		{
			return new StepEval()
			{
				forward = delegate(Record.Layer _layer) {

				},
				backward = delegate(Record.Layer _layer) {

				},
				play = this.Start
			};
		}
	}
}
