using System;

namespace Bravonex.Helper
{
	/// <summary>
	/// Joins several asynchronous completions: callbacks fire once every scope opened by Start has
	/// been disposed and every action handed out by Members.Add has been called. A scope with no
	/// members completes when it is disposed.
	/// </summary>
	public class Synchronize
	{
		int pending;
		Callback callback = new Callback();

		public bool Status
		{
			get { return callback.Status; }
		}

		public Members Start()
		{
			++pending;
			return new Members(this);
		}

		/// <summary>
		/// Runs at once when the synchronization has already completed.
		/// </summary>
		public void AddCallback(Action action)
		{
			callback.AddAction(action);
		}

		void Done()
		{
			if (--pending == 0)
			{
				callback.Call();
			}
		}

		public class Members : IDisposable
		{
			Synchronize owner;
			bool disposed;

			internal Members(Synchronize owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// One more completion to wait for; the returned action counts only its first call.
			/// </summary>
			public Action Add()
			{
				++owner.pending;
				bool called = false;
				return () =>
				{
					if (called) return;
					called = true;
					owner.Done();
				};
			}

			public void Dispose()
			{
				if (disposed) return;
				disposed = true;
				owner.Done();
			}
		}
	}
}
