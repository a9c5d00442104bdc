/*
 * Declares an indexed list of step items with a settable current Index, a completion flag and a
 * State. Push adds items, and GetPlay returns the ActionBehaviour to run.
 */
using Bravonex.Helper;
using Bravonex.Record;
using System.Collections.Generic;

namespace Bravonex.Scenario
{
	public interface IStepProcedure<Type>
	{
		int Count { get; }
		int Index { get; set; }
		bool IsCompleted { get; }
		State State { get; }
		Type Item (int index);
		IEnumerable<Type> List { get; }

		void Push (Type item);
		ActionBehaviour GetPlay (bool nonStep);
	}
}
