/*
 * Background-music component that fills the SoundBase fields from XML: the bgm type, a name
 * defaulting to "__bgm__", a count defaulting to -1, and loop points from loop_start and loop_end
 * with defaults 0 and -1. Its step content passes name, source and loop points to the player's
 * AddBGM.
 */
using System;
using System.Xml.Linq;
using Bravonex.Lib.Asset;
using UnityEngine;
using Bravonex.Class;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario
{
	public class BGM : SoundBase
	{
		public class MyStepContent : SoundBase.StepContent
		{
			private BGM bgm;

			public MyStepContent(BGM sound, State state)
				: base(sound, state)
			{
				this.bgm = sound;
			}

			protected override BravonexSound Main(BravonexSoundPlayer player, AssetFactory<AudioClip> factory)
			{
				// Count is not passed here; only the name, source, loop start and loop end reach
				// AddBGM.
				return player.AddBGM(this.bgm.name, this.bgm.src, this.bgm.loopStart, this.bgm.loopEnd, factory);
			}
		}

		public BGM(XElement e, NovelManager manager, ConstantValueTable table)
			: base(e, manager, table)
		{
			this.type = BravonexSoundPlayer.Type.bgm;
			this.name = e.AttributeStrictString("name", "__bgm__");
			// Count is kept as an expression and evaluated later, falling back to -1 when the
			// attribute is absent.
			this.count = new EvaluateInt(e.AttributeString("count"), -1);
			this.loopStart = e.AttributeFloat("loop_start", 0f);
			this.loopEnd = e.AttributeFloat("loop_end", -1f);
		}

		public override IContent CreateContent()
		{
			return new ContentBase<BGM>(this);
		}

		protected override IStepContent MyCreateStep(State state)
		{
			return new MyStepContent(this, state);
		}
	}
}
