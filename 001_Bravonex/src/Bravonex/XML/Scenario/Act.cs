/*
 * Applies a list of actions to one sprite, named by target, inside a layer named by the layer or
 * set attribute. Forward first saves a clone of the record sprite, evaluates every action against
 * that saved copy, and applies each result's forward call to the record sprite. Backward puts the
 * saved clone back in the layer. CreatePlay uses the steps evaluated by Forward to build play
 * counters for the live sprite that the manager holds, so Forward has to run before it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Bravonex.Lib.Asset;
using Bravonex.Lib.Xkomachi;
using Bravonex.Class;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.Helper;

using Action = Bravonex.XML.Action;

namespace Bravonex.XML.Scenario
{
	public class Act : XComponentBase, XAssetContent, XContent, XWordComponent, XComponent
	{
		private class StepContent : Bravonex.Scenario.StepContentBase, ITextStepContent, IStepContent
		{
			private Act act;
			private State state;
			private List<Action.StepEval> steps;
			private Record.Sprite prevSprite;
			private float duration;

			public StepContent(Act act, State state)
			{
				this.act = act;
				this.state = state;
				// The duration attribute is in milliseconds and is stored in seconds; for example
				// 500 becomes 0.5.
				this.duration = act.duration.Eval() * 0.001f;
			}

			private Record.Layer FindRecordLayer()
			{
				var layer = state.MainSet.Find(act.parentName);
				if (layer == null)
				{
					throw new Exception("No record layer was found: " + act.parentName);
				}
				return layer;
			}

			private Record.Sprite FindRecordSprite()
			{
				var layer = FindRecordLayer();
				var sprite = layer.Find(act.target);
				if (sprite == null)
				{
					throw new Exception("No record sprite was found: " + act.target + " on " + layer.Name);
				}
				return sprite;
			}

			public override bool Forward()
			{
				var sprite = FindRecordSprite();
				if (sprite != null)
				{
					this.prevSprite = sprite.Clone();
				}
				// Every action is evaluated against the clone taken before any change, so each one
				// starts from the same sprite and not from the result of the action before it.
				this.steps = this.act.actions.Select(action => { return action.Eval(prevSprite); }).ToList();
				var targetSprite = FindRecordSprite();
				foreach (var step in this.steps)
				{
					step.forward.Call(targetSprite);
				}
				return true;
			}

			public override bool Backward()
			{
				var layer = FindRecordLayer();
				// The saved clone replaces the sprite of that name, or is added when the name is
				// gone, which undoes every change Forward made.
				layer.ReplaceOrInsert(act.target, this.prevSprite);
				return true;
			}

			public override ActionBehaviour CreatePlay()
			{
				var targetLayer = act.manager.ObjectSet.FindLayer(act.parentName);
				var sprite = targetLayer.FindSprite(act.target);
				if (sprite == null)
				{
					throw new Exception("No sprite was found: " + act.target + " on " + targetLayer.name);
				}

				// Select is deferred, so each step's play is called only when the MultiCounter
				// enumerates Counters, and each non-null counter gets the clamped duration.
				return new MultiCounter()
				{
					Counters = this.steps.Select(step =>
					{
						var counter = step.play(sprite);
						// Negative durations are clamped to zero; a slot with no image has nothing to hide.
						if (counter != null) counter.Duration = Math.Max(this.duration, 0f);
						return counter;
					})
				};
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
		private string parentName;
		private Evaluate<int> duration;
		private List<Action.ActionInterface> actions;

		public Act(XElement e, NovelManager manager, ConstantValueTable table)
			: base(e, manager, table)
		{
			this.target = e.AttributeNNStrictString("target");
			// The layer attribute wins; set is read only when layer is absent.
			this.parentName = e.AttributeStrictString("layer") ?? e.AttributeStrictString("set");
			this.duration = new EvaluateInt(e.AttributeString("duration"), 0);
			this.actions = Action.ActionFactory.Create(e.Elements(), manager, table).ToList();
		}

		public IContent CreateContent()
		{
			return new ContentBase<Act>(this);
		}

		public override IStepContent CreateStep(State state)
		{
			return new StepContent(this, state);
		}

		/// <summary>
		/// The nest depth is ignored; each action's Reserve is called once.
		/// </summary>
		public void Reserve(int nest)
		{
			foreach (var action in this.actions)
			{
				action.Reserve();
			}
		}

		/// <summary>
		/// While playing, loading is skipped; otherwise each action loads with the same direction
		/// flag.
		/// </summary>
		public override void Load(bool isForward, bool isPlaying)
		{
			if (isPlaying)
			{
				return;
			}

			foreach (var action in this.actions)
			{
				action.Load(isForward, isPlaying);
			}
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
