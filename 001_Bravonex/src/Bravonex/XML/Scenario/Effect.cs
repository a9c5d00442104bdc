/*
 * Runs an effect, built by EffectFactory from the child elements, on one layer named by target,
 * which defaults to the main layer. Forward evaluates the effect against the record layer, applies
 * its forward change and keeps the evaluated step. Backward calls that same step's backward on the
 * layer. CreatePlay runs the step's play on the live layer from the manager and gives the counter
 * the duration fixed at the last Forward.
 */
using System;
using System.Xml.Linq;
using Bravonex.Lib.Asset;
using Bravonex.Lib.Xkomachi;
using Bravonex.Class;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario
{
	public class Effect : XComponentBase, XAssetContent, XContent, XWordComponent, XComponent
	{
		private class StepContent : Bravonex.Scenario.StepContentBase, ITextStepContent, IStepContent
		{
			private Effect effect;
			private State state;
			private Bravonex.XML.Effect.StepEval step;
			private float duration;

			public StepContent(Effect effect, State state)
			{
				this.effect = effect;
				this.state = state;
			}

			private Record.Layer FindRecordLayer()
			{
				var layer = state.MainSet.Find(effect.target);
				if (layer == null)
				{
					throw new Exception("No record layer:" + effect.target + " was found");
				}
				return layer;
			}

			public override bool Forward()
			{
				// The duration is evaluated on each Forward, not once at construction, and
				// converted from milliseconds to seconds; for example 1500 becomes 1.5.
				this.duration = effect.duration.Eval() * 0.001f;

				var layer = FindRecordLayer();
				this.step = effect.effect.Eval(layer);
				this.step.forward(layer);
				return true;
			}

			public override bool Backward()
			{
				var layer = FindRecordLayer();
				// Backward needs a prior Forward, because step is only assigned there.
				this.step.backward(layer);
				return true;
			}

			public override ActionBehaviour CreatePlay()
			{
				var targetLayer = effect.manager.ObjectSet.FindLayer(effect.target);
				if (targetLayer == null)
				{
					throw new Exception("No layer set was found: " + effect.target);
				}

				// When play returns null there is nothing to time, so null is returned as the play
				// behaviour.
				var playCounter = this.step.play(targetLayer);
				if (playCounter != null)
				{
					playCounter.Duration = this.duration;
				}

				return playCounter;
			}

			bool ITextStepContent.ForwardWrapper()
			{
				return this.ForwardWrapper();
			}

			bool ITextStepContent.BackwardWrapper()
			{
				return this.BackwardWrapper();
			}
		}

		private string target;
		private Evaluate<int> duration;
		private Bravonex.XML.Effect.EffectInterface effect;

		public Effect(XElement e, NovelManager manager, ConstantValueTable table)
			: base(e, manager, table)
		{
			// With no target attribute, the effect applies to the layer named
			// Utility.MainLayerName.
			this.target = e.AttributeStrictString("target", Utility.MainLayerName);
			this.duration = new EvaluateInt(e.AttributeString("duration"), 0);
			this.effect = Bravonex.XML.Effect.EffectFactory.Create(e.Elements(), manager);
		}

		public IContent CreateContent()
		{
			return new ContentBase<Effect>(this);
		}

		public override IStepContent CreateStep(State state)
		{
			return new StepContent(this, state);
		}

		public void Reserve(int nest)
		{
		}

		void XContent.NotifyMe()
		{
			this.NotifyMe();
		}

		int XContent.ContentId
		{
			get { return this.ContentId; }
			set { this.ContentId = value; }
		}

		ITextStepContent XWordComponent.CreateWordStep(State state)
		{
			return this.CreateWordStep(state);
		}
	}
}
