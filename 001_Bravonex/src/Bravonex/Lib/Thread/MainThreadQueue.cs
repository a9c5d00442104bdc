/*
 * Lets any thread hand work to Unity's main thread, and runs background jobs one at a time on the
 * thread pool. Main-thread work waits in one queue per Priority and is drained one item per
 * Update. Sub-thread work starts immediately if nothing is running; otherwise it waits in its own
 * priority queues. A finished job posts a high-priority main-thread item that starts the next
 * waiting job, so every handoff passes through an Update. One mutex guards all queues.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using Bravonex.Helper;

namespace Bravonex.Lib.Thread {
	public class MainThreadQueue {
		public class Worker {
			public Action process;
			public Priority priority = Priority.normal;
		}

		SortedDictionary<Priority, Queue<Worker>> prQueue;
		List<IEnumerator> coroutines;
		ThreadPoolQueue subThread;
		SortedDictionary<Priority, Queue<Action>> subQueue;
		bool subThreadIsLocked;
		Mutex mutex;

		private MainThreadQueue() {
			// Every Priority value gets a queue up front, so indexing by priority never misses,
			// and FirstOrDefault picks the non-empty queue whose key sorts first.
			this.prQueue = new SortedDictionary<Priority, Queue<Worker>> ();
			this.subQueue = new SortedDictionary<Priority, Queue<Action>> ();
			foreach (var key in Enum.GetValues(typeof(Priority)).Cast<Priority>()) {
				prQueue.Add (key, new Queue<Worker> ());
				subQueue.Add (key, new Queue<Action> ());
			}

			this.coroutines = new List<IEnumerator> ();
			this.subThread = new ThreadPoolQueue ();
			this.subThreadIsLocked = false;
			this.mutex = new Mutex ();
		}

		public IEnumerable<IEnumerator> Coroutines { get { return coroutines; } }

		private static MainThreadQueue _instance = null;

		public void AddToMainThread (Action process) {
			AddToMainThread (Priority.normal, process);
		}
		public void AddToMainThread (Priority priority, Action process) {
			AddToMainThread (new Worker () {
				priority = priority,
				process = process
			});
		}
		public void AddToMainThread (Worker worker) {
			this.mutex.WaitOne ();
			prQueue [worker.priority].Enqueue (worker);
			this.mutex.ReleaseMutex ();
		}

		public void AddToSubThread(Action worker) {
			AddToSubThread (Priority.normal, worker);
		}
		public void AddToSubThread (Priority priority, Action worker) {
			this.mutex.WaitOne ();

			// While a job is running, new work waits in the queue; otherwise it starts at once and
			// sets the flag, which keeps at most one job in flight.
			if (subThreadIsLocked) {
				subQueue [priority].Enqueue (worker);
			} else {
				RunSubThread (worker);
			}

			this.mutex.ReleaseMutex ();
		}

		private void UnlockSubThread () {
			Action work = null;

			this.mutex.WaitOne ();

			var works = subQueue.Values.FirstOrDefault (q => q.Count > 0);
			if (works != null) {
				work = works.Dequeue ();
			}
			if (work == null) {
				subThreadIsLocked = false;
			} else {
				RunSubThread (work);
			}

			this.mutex.ReleaseMutex ();
		}

		private void RunSubThread (Action worker) {
			subThreadIsLocked = true;
			subThread.Add (() => {
				try {
					(worker).Call ();
				} finally {
					AddToMainThread (Priority.high, ()=>{
						UnlockSubThread ();
					});
				}
			});
		}

		public void AddCoroutine (IEnumerator ie) {
			this.mutex.WaitOne ();
			coroutines.Add (ie);
			this.mutex.ReleaseMutex ();
		}

		private void RunMainQueue () {
			Worker work = null;

			this.mutex.WaitOne ();
			var works = prQueue.Values.FirstOrDefault (q => q.Count > 0);
			if (works != null) {
				work = works.Dequeue ();
			}
			// The mutex is released before the work runs, so other threads can keep enqueuing
			// while it executes.
			this.mutex.ReleaseMutex ();

			if (work != null) {
				(work.process).Call ();
			}
		}

		public void Update() {
			// BravonexThreadTrigger starts these coroutines before it calls Update, so clearing
			// here drops only entries that were already handed off.
			this.mutex.WaitOne ();
			coroutines.Clear ();
			this.mutex.ReleaseMutex ();
			RunMainQueue ();
		}

		public static MainThreadQueue Instance {
			get {
				if (_instance == null) {
					_instance = new MainThreadQueue ();
				}

				return _instance;
			} 
		}
	}
}
