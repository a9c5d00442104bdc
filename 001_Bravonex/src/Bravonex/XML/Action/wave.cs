/*
 * Moves a sprite's position back and forth along a fixed amplitude vector while its counter runs.
 * Each update writes through a position slot registered under the key in the sprite's variables.
 * When the counter finishes, the offset is set back to zero, and forward does nothing.
 */
using Bravonex.Helper;
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Bravonex.XML.Action
{
	/// <summary>
	/// 座標を周期的に揺らします。
	/// </summary>
	public class Wave : BaseAction, ActionInterface
	{
		//ライブラリ内 Variableで使うキーとして "__wave__" は利用しないでください。
		string key;
		Vector2 amplitude;
		float frequency;

		public Wave(XElement e)
			: base(e)
		{
			this.key = e.AttributeStrictString("key", "__wave__");
			this.amplitude = new Vector2(e.AttributeFloat("x", 0f), e.AttributeFloat("y", 0f));
			this.amplitude = Utility.NormalToWorldScale(this.amplitude);
			this.frequency = e.AttributeFloat("frequency");
		}

		private IEventCounter Start(SpriteInterface layer)
		{
			//座標情報
			Vector2 src;
			var writeMethod = layer.Variables.AddPosition(this.key, out src);

			var tween = new UpdateCounter();

			tween.CallUpdate = delegate(float t) {
				// Offset is amplitude times sin(2π·frequency·Counter); with frequency 0.5 and
				// Counter 0.5 the sine is 1, so the full amplitude is written.
				Vector2 mypos = this.amplitude * Mathf.Sin(Mathf.PI * 2 * this.frequency * tween.Counter);
				writeMethod(mypos);
			};

			tween.CallBack = delegate {
				writeMethod(Vector2.zero);
			};

			return tween;
		}

		public StepEval Eval(Record.Sprite current)
		{
			return new StepEval()
			{
				play = Start,
				forward = delegate(Record.Sprite layer) {

				}
			};
		}
	}
}
