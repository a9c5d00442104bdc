/*
 * Plays the steps of a procedure one at a time on demand: each ToNext call builds the current play
 * if needed, updates it and skips it to its end.
 */
using System;
using System.Linq;

using Bravonex.Helper;


namespace Bravonex.Scenario
{
	class IterativeStepPlay<Type> : NonStepPlay<Type> where Type : class, IContent
	{
		public IterativeStepPlay( IStepProcedure<Type> step ) : base( step ) {}


		protected override ActionBehaviour GetPlay()
		{
			return this.step.GetPlay( false );
		}

		public override void Skip()
		{
			throw new InvalidOperationException();
		}


		public void ToNext()
		{
			if ( this.Freezed || this.interrupted ) return;

			// With the index at or past the count nothing plays, but completion is still checked
			// below.
			if ( this.step.Index < this.step.Count )
			{
				if ( this.play==null )
				{
					this.AssignPlayAndSetCallback();
				}

				if ( this.play != null )
				{
					this.play.Update();
					// The play is checked again because it can be null after Update.
					if ( this.play!=null ) this.play.Skip();
				}
				
				this.proceeded = true;
			}

			this.CheckIfAllContentsCalled();
		}
	}
}
