/*
 * Groups child components built by Factory and runs them as one step on the same State. The step
 * content creates one child step per component. Forward runs the children in document order and
 * Backward runs them in reverse. Both CreatePlay overloads queue each child's play in a
 * LazyContinuousCounter and call Skip on it before returning it. Reserve hands every child
 * int.MaxValue whatever nest it receives, and Load passes its flags to every child.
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

namespace Bravonex.XML.Scenario
{
	public class Skip : XComponentBase, XAssetContent, XContent, XWordComponent, XComponent
	{
		public class StepContent : StepContentBase, ITextStepContent, IStepContent
		{
			private List<IStepContent> steps;

			public StepContent(Skip skip, State state)
			{
				this.steps = skip.components.Select(c => c.CreateStep(state)).ToList();
			}

			public override bool Forward()
			{
				foreach (var step in this.steps)
				{
					step.ForwardWrapper();
				}
				return true;
			}

			public override bool Backward()
			{
				// Reverse order undoes the last child's changes first, so each child's Backward
				// sees the state its own Forward left.
				foreach (var step in Enumerable.Reverse(this.steps))
				{
					step.BackwardWrapper();
				}
				return true;
			}

			public override ActionBehaviour CreatePlay()
			{
				var cc = new LazyContinuousCounter();
				foreach (var step in this.steps)
				{
					// A per-iteration copy makes each lambda hold its own step. Inside the lambda,
					// CreatePlay is delayed until the counter asks for it.
					var _step = step;
					cc.Add(() => new[] { _step.CreatePlay() });
				}
				// The counter is skipped before it is handed back, so the caller receives it
				// already in that state.
				cc.Skip();
				return cc;
			}

			/// <summary>
			/// Same as the overload above, but each child builds its text-aware plays from the
			/// controller and word parameters, and the one counter is returned as a single-item
			/// sequence.
			/// </summary>
			public override IEnumerable<ActionBehaviour> CreatePlay(ITextContainer controller, WordParams param)
			{
				var cc = new LazyContinuousCounter();
				foreach (var step in this.steps)
				{
					var _step = step;
					cc.Add(() => _step.CreatePlay(controller, param));
				}
				cc.Skip();
				return new[] { cc };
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

		private List<XComponent> components;

		public Skip(XElement e, NovelManager manager, ConstantValueTable table)
			: base(e, manager, table)
		{
			this.components = Factory.CreateComponents(e.Elements(), manager, table).ToList();
		}

		public IContent CreateContent()
		{
			return new ContentBase<Skip>(this);
		}

		public override IStepContent CreateStep(State state)
		{
			return new StepContent(this, state);
		}

		public void Reserve(int nest)
		{
			foreach (var component in this.components)
			{
				// The incoming nest is not passed on; every child gets int.MaxValue.
				component.Reserve(int.MaxValue);
			}
		}

		public override void Load(bool isForward, bool isPlaying)
		{
			foreach (var component in this.components)
			{
				component.Load(isForward, isPlaying);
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
