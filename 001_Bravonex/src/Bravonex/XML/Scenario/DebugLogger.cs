/*
 * Scenario component that writes its text attribute to the Unity console when its step runs
 * forward. Stepping backward changes nothing and returns true, so the message is not undone.
 * CreatePlay returns null, so the step has no playback behaviour, and Reserve does nothing. The
 * remaining members route the XContent and XWordComponent interface calls to the base class.
 */
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Record;
using Bravonex.Lib.Asset;
using Bravonex.Lib.Xkomachi;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Scenario;

namespace Bravonex.XML.Scenario
{
	public class DebugLogger : XComponentBase, XAssetContent, XContent, XWordComponent, XComponent
	{
		private class StepContent : Bravonex.Scenario.StepContentBase, ITextStepContent, IStepContent
		{
			private DebugLogger debug;

			public StepContent(DebugLogger debug)
			{
				this.debug = debug;
			}

			public override bool Forward()
			{
				// The message is logged each time Forward runs.
				Debug.Log(debug.text);
				return true;
			}

			public override bool Backward()
			{
				// There is no record state to restore, so success is reported straight away.
				return true;
			}

			public override ActionBehaviour CreatePlay()
			{
				return null;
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

		private string text;

		public DebugLogger(XElement e, NovelManager manager, ConstantValueTable table)
			: base(e, manager, table)
		{
			this.text = e.AttributeNNString("text");
		}

		public IContent CreateContent()
		{
			return new ContentBase<DebugLogger>(this);
		}

		public override IStepContent CreateStep(State state)
		{
			return new StepContent(this);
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
