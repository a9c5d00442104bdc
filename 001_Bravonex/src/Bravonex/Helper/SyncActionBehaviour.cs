/*
 * Adds a readiness flag and on-ready callbacks to ActionBehaviour.
 */
using System;

namespace Bravonex.Helper
{
	public interface SyncActionBehaviour : ActionBehaviour
	{
		void AddOnReady (Action action);
		bool IsReady { get; }
	}
}
