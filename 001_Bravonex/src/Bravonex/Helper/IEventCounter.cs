/*
 * Extends ICounter with a started flag, an update callback that takes a float, and front and end
 * callbacks.
 */
using System;

namespace Bravonex.Helper
{
	public interface IEventCounter : ActionBehaviour, SyncActionBehaviour, ICounter
	{
		bool HasStarted { get; }
		Action<float> CallUpdate { get; set; }
		Action CallFront { set; }
		Action CallBack { set; }

		void AddCallFront (Action action);
	}
}
