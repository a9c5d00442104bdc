/*
 * Declares a transition between two layers that starts with an IEventCounter, with separate
 * reserve and load calls.
 */
using Bravonex.Helper;

namespace Bravonex.XML.Transition
{
	public interface TransitionInterface
	{
		IEventCounter Start (BravonexLayer main, BravonexLayer next);
		void Reserve ();
		void Load ();
	}
}
