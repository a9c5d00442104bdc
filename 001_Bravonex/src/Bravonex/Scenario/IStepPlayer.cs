/*
 * Declares an ActionBehaviour that can also be interrupted.
 */
using Bravonex.Helper;

namespace Bravonex.Scenario
{
	public interface IStepPlayer : ActionBehaviour
	{
		void Interrupt ();
	}
}
