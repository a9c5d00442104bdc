/*
 * Merges actions into one multicast delegate, dropping nulls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravonex.Helper
{
	internal static class EnumerableActionExtensions
	{
		public static Action ConcatAction(this IEnumerable<Action> actions)
		{
			// When no non-null actions remain, DefaultIfEmpty supplies a single null, so Aggregate
			// returns null instead of throwing.
			var list = actions.Where(action => action != null).DefaultIfEmpty();
			return list == null ? null : list.Aggregate((Action a, Action b) => a + b);
		}
	}
}
