/*
 * Binds one parsed scenario content element to the step it creates, and drives that step through
 * awake, forward and backward calls. OnStep must run first to build the step, since every other
 * call throws without it. Any failure is logged with the content id and then rethrown.
 */
using System;

using Bravonex.XML.Scenario;
using Bravonex.Record;
using Bravonex.Helper;

using XElement = System.Xml.Linq.XElement;
using XmlException = System.Xml.XmlException;

using UnityEngine;


namespace Bravonex.Scenario
{
	public class ContentBase<Type> : IContent, IContent<Type> where Type : XContent
	{
		private IStepContent step;

		private Type xcontent;


		public ContentBase(Type xcontent)
		{
			this.xcontent = xcontent;
		}


		public XContent Content
		{
			get
			{
				return this.xcontent;
			}
		}

		public Type XContent
		{
			get
			{
				return this.xcontent;
			}
		}

		public int ContentId
		{
			get
			{
				return this.xcontent.ContentId;
			}
		}

		public virtual bool IsWord
		{
			get
			{
				return false;
			}
		}

		public IStepContent Step
		{
			get
			{
				return this.step;
			}
			protected set
			{
				this.step = value;
			}
		}


		public ActionBehaviour OnAwake()
		{
			try
			{
				if (this.Step == null) throw new Exception("Not Initialized step");
				this.xcontent.NotifyMe();
				return this.step.CreatePlay();
			}
			catch
			{
				// The bare throw keeps the original exception and stack after the content id is
				// logged.
				Debug.LogError(this.ErrorMessage());
				throw;
			}
		}

		public virtual void OnStep(State state)
		{
			try
			{
				// The step is built only once, so later calls with another state keep the first
				// step.
				if (this.step == null)
				{
					this.step = this.xcontent.CreateStep(state);
				}
			}
			catch
			{
				Debug.LogError(this.ErrorMessage());
				throw;
			}
		}

		public void OnForward()
		{
			try
			{
				if (this.Step == null) throw new Exception("Not Initialized step");
				this.step.ForwardWrapper();
			}
			catch
			{
				Debug.LogError(this.ErrorMessage());
				throw;
			}
		}

		public void OnBackward()
		{
			try
			{
				if (this.Step == null) throw new Exception("Not Initialized step");
				this.step.BackwardWrapper();
			}
			catch
			{
				Debug.LogError(this.ErrorMessage());
				throw;
			}
		}

		public string ErrorMessage()
		{
			// Example: content id 12 gives "contentID:12/" followed by the element's own message.
			return "contentID:" + this.ContentId + "/" + this.xcontent.ErrorMessage();
		}
	}
}
