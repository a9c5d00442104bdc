/*
 * Runs each added action as its own thread-pool work item; the items have no ordering between
 * them.
 */
using System;
using System.Threading;

namespace Bravonex.Helper {
	public class ThreadPoolQueue {
		public ThreadPoolQueue () {;}

		public void Add(Action worker) {
			ThreadPool.QueueUserWorkItem (new WaitCallback (QueueFunction), worker);
		}

		void QueueFunction (object _action) {
			(_action as Action).Call ();
		}
	}
}
