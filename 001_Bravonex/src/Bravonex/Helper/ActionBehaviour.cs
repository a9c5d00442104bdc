/*
 * Declares an action that Update advances and Skip ends early, with added callbacks and a HasEnded
 * flag.
 */
using System;

namespace Bravonex.Helper {
	public interface ActionBehaviour
	{
		void AddCallBack (Action action);
		bool HasEnded { get; }
		void Update ();
		void Skip();
	}
}
