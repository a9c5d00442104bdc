/*
 * Waits for a named thread started elsewhere. Forward and Backward change no record state.
 * CreatePlay looks up the thread by name through the manager's main thread and wraps that thread's
 * PlayAction in PlayContent. PlayContent reports that it has ended once the thread's action fires
 * its callback. When no thread of that name exists, CreatePlay returns null and there is nothing
 * to wait for.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Bravonex.Lib.Asset;
using Bravonex.Lib.Xkomachi;
using Bravonex.Class;
using Bravonex.Record;
using Bravonex.Scenario;
using Bravonex.Helper;

namespace Bravonex.XML.Scenario
{
	public class Join : XComponentBase, XAssetContent, XContent, XWordComponent, XComponent
	{
		public class StepContent : StepContentBase, ITextStepContent, IStepContent
		{
			/// <summary>
			/// Ready at once, so AddOnReady runs the action immediately. Update does nothing
			/// because the wrapped thread drives progress. Skip is passed on to that thread's play.
			/// </summary>
			public class PlayContent : ActionBehaviour, SyncActionBehaviour
			{
				private Callback callback;
				private ActionBehaviour threadPlay;

				public PlayContent(ActionBehaviour threadPlay)
				{
					this.callback = new Callback();
					this.threadPlay = threadPlay;
					// Chains the thread's completion into this callback, so actions added later
					// through AddCallBack run when the thread ends, and HasEnded reads that
					// callback's status.
					this.threadPlay.AddCallBack(() =>
					{
						this.callback.Call();
					});
				}

				public void AddOnReady(System.Action action)
				{
					action.Call();
				}

				public bool IsReady { get { return true; } }

				public void AddCallBack(System.Action action)
				{
					this.callback.AddAction(action);
				}

				public bool HasEnded { get { return this.callback.Status; } }

				public void Update()
				{
				}

				public void Skip()
				{
					this.threadPlay.Skip();
				}
			}

			private Join join;

			public StepContent(Join join)
			{
				this.join = join;
			}

			public override bool Forward()
			{
				return true;
			}

			public override bool Backward()
			{
				return true;
			}

			public override ActionBehaviour CreatePlay()
			{
				var mainThread = this.join.manager.MainThread;
				var thread = mainThread.FindThread(this.join.name);

				if (thread != null)
				{
					return new PlayContent(thread.PlayAction);
				}
				else
				{
					return null;
				}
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

		private string name;

		public Join(XElement e, NovelManager manager, ConstantValueTable table)
			: base(e, manager, table)
		{
			// The thread name is required and is matched by FindThread when the step plays.
			this.name = e.AttributeNNStrictString("name");
		}

		public IContent CreateContent()
		{
			return new ContentBase<Join>(this);
		}

		public override IStepContent CreateStep(State state)
		{
			return new StepContent(this);
		}

		public void Reserve(int nest)
		{
		}

		public override bool CullReserve()
		{
			return true;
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
