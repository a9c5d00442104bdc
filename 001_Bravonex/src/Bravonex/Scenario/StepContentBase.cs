/*
 * Supplies defaults for a scenario step and guards its undo. Forward and backward calls go through
 * wrappers that track whether a backward is allowed, while subclasses implement the actual moves
 * and play creation.
 */
using System;
using System.Collections.Generic;

using Bravonex.Helper;
using Bravonex.Record;


namespace Bravonex.Scenario
{
	public abstract class StepContentBase : IStepContent
	{
		private int forwardCount;


		public StepContentBase()
		{
			this.forwardCount = 0;
		}


		public virtual Point LinkTo
		{
			get{ return null; }
		}

		public virtual bool Locked
		{
			get{ return false; }
		}

		public virtual BacklogManager.MyItem BacklogItem
		{
			get{ return null; }
		}

		public virtual string Speaker
		{
			get{ return null; }
		}

		public virtual string Text
		{
			get{ return null; }
		}


		public bool ForwardWrapper()
		{
			// The count only rises from zero, so it stays at most one, and several forwards in a
			// row still permit a single backward.
			if ( forwardCount == 0 ) forwardCount++;
			return Forward();
		}

		public bool BackwardWrapper()
		{
			// Backward before any forward, or twice in a row, throws and leaves the count at zero.
			if ( forwardCount<=0 )
			{
				throw new Exception();
			}
			forwardCount--;
			return Backward();
		}

		public abstract ActionBehaviour CreatePlay();

		/// <summary>
		/// Wraps the single play in a list, which is empty when the play is null; controller and
		/// param are not used here.
		/// </summary>
		public virtual IEnumerable<ActionBehaviour> CreatePlay( ITextContainer controller, WordParams param )
		{
			List<ActionBehaviour> result = new List<ActionBehaviour>();
			var play = this.CreatePlay();
			if ( play!=null ) result.Add( play );
			return result;
		}

		public abstract bool Forward();

		public abstract bool Backward();
	}
}
