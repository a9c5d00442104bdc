/*
 * Declares an action with a settable counter, a duration and a write-only easing function.
 */
using System;

namespace Bravonex.Helper
{
	public interface ICounter : ActionBehaviour, SyncActionBehaviour
	{
		float Counter { get; set; }
		float Duration { get; set; }
		Func<float, float> Easing { set; }
	}
}
