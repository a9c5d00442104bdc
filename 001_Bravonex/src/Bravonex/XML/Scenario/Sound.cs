/*
 * One-shot sound component. It requires a name, reads a count that defaults to 1, and fixes the
 * loop points at 0 and -1 without reading any attribute for them. Its step content passes the name
 * and source to the player's AddSound.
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
	public class Sound : SoundBase
	{
		public class MyStepContent : SoundBase.StepContent
		{
			private Sound sound;

			public MyStepContent(Sound sound, State state)
				: base(sound, state)
			{
				this.sound = sound;
			}

			protected override BravonexSound Main(BravonexSoundPlayer player, AssetFactory<AudioClip> factory)
			{
				// Only the name and source reach AddSound; count and loop points are not passed in
				// this call.
				return player.AddSound(this.sound.name, this.sound.src, factory);
			}
		}

		public Sound(XElement e, NovelManager manager, ConstantValueTable table)
			: base(e, manager, table)
		{
			this.type = BravonexSoundPlayer.Type.sound;
			this.name = e.AttributeNNStrictString("name");
			this.count = new EvaluateInt(e.AttributeString("count"), 1);
			this.loopStart = 0f;
			this.loopEnd = -1f;
		}

		public override IContent CreateContent()
		{
			return new ContentBase<Sound>(this);
		}

		protected override IStepContent MyCreateStep(State state)
		{
			return new MyStepContent(this, state);
		}
	}
}
