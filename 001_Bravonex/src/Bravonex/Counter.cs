/*
 * Time-driven counters and composites of them. UpdateCounter adds Time.deltaTime each Update and
 * turns elapsed time into an eased 0..1 value. It fires its front callback once, calls its update
 * action each frame and fires its back callback at the end. The composites hand each child an
 * action from a started Synchronize, which backs their HasEnded and IsReady. ContinuousCounter
 * runs children one after another. MultiCounter and SimultaneousCounter update all unfinished
 * children together. LazyContinuousCounter builds its groups from factories only when it reaches
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Bravonex
{
	namespace Helper
	{

		public class CancelableUpdateCounter : UpdateCounter
		{
			public CancelableUpdateCounter()
			{
			}
			public override void Skip()
			{
				if (!HasEnded)
				{
					if (!HasStarted)
					{
						// Setting Action first discards the queued front and back actions, so
						// skipping an unstarted counter runs none of them. HasStarted and HasEnded
						// still become true.
						callFront.Action = () => { };
						callFront.Call();
						callBack.Action = () => { };
						callBack.Call();
					}
					else
					{
						base.Skip();
					}
				}
			}
		}

		/// <summary>
		/// Plays its children strictly in the order they were supplied, using ascending keys.
		/// </summary>
		public class ContinuousCounter : ActionBehaviour, SyncActionBehaviour
		{
			//Members
			private SortedDictionary<uint, ActionBehaviour> counters;
			private Synchronize callback;
			private Synchronize onReady;

			private bool clear;

			//Methods
			public ContinuousCounter()
			{
				callback = new Synchronize();
				onReady = new Synchronize();
			}

			public IEnumerable<ActionBehaviour> Counters
			{
				set
				{
					// Keys start at 1, so the 0 that FirstOrDefault returns on an empty match
					// means there is no later child.
					uint i = 1;
					this.counters = new SortedDictionary<uint, ActionBehaviour>();
					using (var scb = callback.Start())
					using (var son = onReady.Start())
					{
						foreach (var c in value)
						{
							uint key = i++;
							counters.Add(key, c);
							if (c is SyncActionBehaviour)
							{
								(c as SyncActionBehaviour).AddOnReady(son.Add());
							}
							// Sets the clear flag so Update can move on to the next child in the
							// same frame.
							c.AddCallBack(() =>
							{
								clear = true;
								counters.Remove(key);
							});
							c.AddCallBack(scb.Add());
							if (c is IEventCounter)
							{
								var counter = c as IEventCounter;
								// Runs after the child's removal, which was registered earlier. It
								// carries the overshoot to the next event counter. Example:
								// Duration 1 with Counter at 1.03 starts the next child at 0.03.
								// This is skipped once the overall callback has fired.
								c.AddCallBack(() =>
								{
									if (!callback.Status)
									{
										var nextKey = counters.Keys.FirstOrDefault(k => k > key);
										if (nextKey != 0)
										{
											var nextCounter = counters[nextKey];
											if (nextCounter is IEventCounter)
											{
												(nextCounter as IEventCounter).Counter = counter.Counter - counter.Duration;
											}
										}
									}
								});
							}
						}
					}
				}
			}

			public void AddCallBack(Action action)
			{
				callback.AddCallback(action);
			}

			public void AddOnReady(Action action)
			{
				onReady.AddCallback(action);
			}

			public bool HasEnded
			{
				get
				{
					return callback.Status;
				}
			}

			public bool IsReady
			{
				get
				{
					return onReady.Status;
				}
			}

			public void Skip()
			{
				AddOnReady(()=> {
					// The values are copied to a list first, because a skipped child's callback
					// removes it from counters during the loop.
					var operators = counters.Values.ToList();
					foreach (var op in operators)
					{
						op.Skip();
					}
				});
			}

			public void Update()
			{
				if (IsReady)
				{
					// Updates the first remaining child. If that child finished during the update,
					// the loop moves straight to the next; it stops at the first child still
					// running.
					while (counters.Count > 0)
					{
						clear = false;
						counters.First().Value.Update();
						if (!clear)
						{
							break;
						}
					}
				}
			}
		}

		public class LazyContinuousCounter : ActionBehaviour
		{
			//Members
			private ActionBehaviour nowPlaying;
			/// <summary>
			/// Operations from the group currently being expanded. pendingGroups holds factories
			/// that have not been run yet.
			/// </summary>
			private Queue<ActionBehaviour> currentGroup;
			private Queue<Func<IEnumerable<ActionBehaviour>>> pendingGroups;
			private Callback callback;

			//Methods
			public LazyContinuousCounter()
			{
				currentGroup = new Queue<ActionBehaviour>();
				pendingGroups = new Queue<Func<IEnumerable<ActionBehaviour>>>();
				callback = new Callback();
			}

			public void Add(Func<IEnumerable<ActionBehaviour>> factory)
			{
				pendingGroups.Enqueue(factory);
			}

			public void AddCallBack(Action action)
			{
				callback.AddAction(action);
			}

			public bool HasEnded
			{
				get
				{
					return callback.Status;
				}
			}

			public void Update()
			{
				// Several steps can happen in one frame. A finished child is replaced right away,
				// and a factory's output is queued and picked up on the next pass. The loop ends
				// at the first child still running. With nothing queued and nothing playing, the
				// body never runs.
				while (pendingGroups.Count > 0 || currentGroup.Count > 0 || nowPlaying != null)
				{
					if (nowPlaying != null)
					{
						nowPlaying.Update();
					}
					if (nowPlaying == null || nowPlaying.HasEnded)
					{
						if (currentGroup.Count > 0)
						{
							nowPlaying = currentGroup.Dequeue();
						}
						else if (pendingGroups.Count > 0)
						{
							foreach (var op in pendingGroups.Dequeue()())
							{
								currentGroup.Enqueue(op);
							}
						}
						else
						{
							nowPlaying = null;
							callback.Call();
						}
					}
					else
					{
						break;
					}
				}
			}

			public void Skip()
			{
				// Final step of the chain: fires this counter's callback.
				Action fn = () =>
				{
					callback.Call();
				};
				Action<ActionBehaviour, Synchronize.Members> skip = (play, members) =>
				{
					if (play != null)
					{
						// Each operation gets one Update before Skip, then contributes one
						// completion action to the group's Synchronize.
						play.Update();
						play.Skip();
						play.AddCallBack(members.Add());
					}
				};
				// Walking the pending groups in reverse wraps each step around the one after it.
				// fn therefore ends as the first pending group's step, and each group is skipped
				// only after the previous group's Synchronize completes.
				foreach (var _f in pendingGroups.Reverse())
				{
					// Copies the current values so each lambda captures its own next step and
					// factory, not the loop variables.
					Action _func = fn;
					Func<IEnumerable<ActionBehaviour>> _factory = _f;
					fn = () =>
					{
						var s = new Synchronize();
						using (var member = s.Start())
						{
							foreach (var op in _factory())
							{
								skip(op, member);
							}
						}
						s.AddCallback(_func);
					};
				}
				var ss = new Synchronize();
				using (var member = ss.Start())
				{
					skip(nowPlaying, member);
					foreach (var op in currentGroup)
					{
						skip(op, member);
					}
				}
				pendingGroups.Clear();
				currentGroup.Clear();
				nowPlaying = null;
				// The chain starts once the now-playing and current-group operations signal
				// completion.
				ss.AddCallback(fn);
			}
		}

		/// <summary>
		/// Repeats an inner cycle Frequency times per unit of Duration. It fires the inner front
		/// and back callbacks for each cycle, and the outer callbacks span the whole run.
		/// </summary>
		public class CyclicCounter : UpdateCounter
		{
			private int times;
			private float frequency;
			private Callback callFrontInner;
			private Callback callBackInner;

			public CyclicCounter() : base()
			{
				times = 0;
				callFrontInner = new Callback();
				callBackInner = new Callback();
			}

			public float Frequency
			{
				get
				{
					return frequency;
				}
				set
				{
					frequency = value;
				}
			}
			public Action CallFrontInner
			{
				set
				{
					callFrontInner.Action = value;
				}
			}
			public Action CallBackInner
			{
				set
				{
					callBackInner.Action = value;
				}
			}

			public void AddCallFrontInner(Action action)
			{
				callFrontInner.AddAction(action);
			}
			public void AddCallBackInner(Action action)
			{
				callBackInner.AddAction(action);
			}

			void CycleEnd()
			{
				// Closes a cycle by reporting progress 1 before firing the inner back callback.
				_Call(1);
				callBackInner.Call();
			}
			protected override void OnEnd()
			{
				CycleEnd();
				callBack.Call();
			}
			protected override void _Call(float t)
			{
				callFront.Call();
				callFrontInner.Call();
				CallUpdate.Call(t);
			}

			public override void Call(float t)
			{
				if (t >= 1)
				{
					OnEnd();
				}
				else if (t > 0)
				{
					// Example: t 0.55, Duration 2, Frequency 3 gives nt 3.3, ti 3 and tf about
					// 0.3. If times was 1, cycles 1 and 2 are closed. Clear rearms the inner
					// callbacks but also drops their actions, so actions set beforehand run only
					// for the first cycle.
					var nt = t * Duration * Frequency;
					var ti = Mathf.FloorToInt(nt);
					var tf = nt - ti;
					for (var i = times; i < ti; ++i)
					{
						CycleEnd();
						callFrontInner.Clear();
						callBackInner.Clear();
					}
					times = ti;
					_Call(tf);
				}
			}
		}

		/// <summary>
		/// Updates every unfinished child each frame once all children are ready. Null children are
		/// skipped. Each Counters assignment appends to the existing list.
		/// </summary>
		public class MultiCounter : ActionBehaviour, SyncActionBehaviour
		{
			//Members
			private List<ActionBehaviour> counters;
			private Synchronize callback;
			private Synchronize onReady;

			//Methods
			public MultiCounter()
			{
				counters = new List<ActionBehaviour>();
				callback = new Synchronize();
				onReady = new Synchronize();
			}

			public IEnumerable<ActionBehaviour> Counters
			{
				set
				{
					using (var scb = callback.Start())
					using (var son = onReady.Start())
					{
						foreach (var c in value.Where((a) => { return a != null; }))
						{
							counters.Add(c);
							if (c is SyncActionBehaviour)
							{
								(c as SyncActionBehaviour).AddOnReady(son.Add());
							}
							c.AddCallBack(scb.Add());
						}
					}
				}
			}

			public void AddCallBack(Action action)
			{
				callback.AddCallback(action);
			}

			public void AddOnReady(Action action)
			{
				onReady.AddCallback(action);
			}

			public bool HasEnded
			{
				get
				{
					return callback.Status;
				}
			}

			public bool IsReady
			{
				get
				{
					return onReady.Status;
				}
			}

			public void Skip()
			{
				AddOnReady(()=> {
					foreach (var c in counters)
					{
						c.Skip();
					}
				});
			}

			public void Update()
			{
				if (IsReady)
				{
					foreach (var c in counters.Where((a) => { return !a.HasEnded; }))
					{
						c.Update();
					}
				}
			}
		}

		/// <summary>
		/// Like MultiCounter, but also forwards Counter, Duration and Easing to each child when
		/// they are set. Children added later do not receive earlier values, and Easing is not kept
		/// here.
		/// </summary>
		public class SimultaneousCounter : ActionBehaviour, SyncActionBehaviour, ICounter
		{
			//Members
			private List<ICounter> counters;
			private Synchronize callback;
			private Synchronize onReady;

			private float count;
			private float duration;

			//Methods
			public SimultaneousCounter()
			{
				counters = new List<ICounter>();
				callback = new Synchronize();
				onReady = new Synchronize();
			}

			public IEnumerable<ICounter> Counters
			{
				set
				{
					using (var scb = callback.Start())
					using (var son = onReady.Start())
					{
						foreach (var c in value.Where((a) => { return a != null; }))
						{
							counters.Add(c);
							c.AddOnReady(son.Add());
							c.AddCallBack(scb.Add());
						}
					}
				}
			}

			public void AddCallBack(Action action)
			{
				callback.AddCallback(action);
			}

			public void AddOnReady(Action action)
			{
				onReady.AddCallback(action);
			}

			public bool HasEnded
			{
				get
				{
					return callback.Status;
				}
			}

			public bool IsReady
			{
				get
				{
					return onReady.Status;
				}
			}

			public void Skip()
			{
				AddOnReady(()=> {
					foreach (var c in counters)
					{
						c.Skip();
					}
				});
			}

			public float Counter
			{
				get
				{
					return count;
				}
				set
				{
					count = value;
					foreach (var c in counters)
					{
						c.Counter = count;
					}
				}
			}

			public float Duration
			{
				get
				{
					return duration;
				}
				set
				{
					duration = value;
					foreach (var c in counters)
					{
						c.Duration = duration;
					}
				}
			}

			public Func<float, float> Easing
			{
				set
				{
					foreach (var c in counters)
					{
						c.Easing = value;
					}
				}
			}

			public void Update()
			{
				if (IsReady)
				{
					foreach (var c in counters.Where((a) => { return !a.HasEnded; }))
					{
						c.Update();
					}
				}
			}
		}

		/// <summary>
		/// Wraps an event counter and holds back Update and Skip until every member handed out by
		/// Sync() has completed.
		/// </summary>
		public class SyncedCounter : ActionBehaviour, SyncActionBehaviour, ICounter, IEventCounter
		{
			private Synchronize sync;
			private IEventCounter counter;

			public SyncedCounter()
			{
				sync = new Synchronize();
				counter = new UpdateCounter();
			}

			public SyncedCounter(IEventCounter counter)
			{
				sync = new Synchronize();
				this.counter = counter;
			}

			public Synchronize.Members Sync()
			{
				return sync.Start();
			}

			public void AddOnReady(Action func)
			{
				sync.AddCallback(func);
			}

			public void AddCallBack(Action func)
			{
				counter.AddCallBack(func);
			}
			public bool IsReady
			{
				get
				{
					return sync.Status;
				}
			}

			public bool HasStarted
			{
				get
				{
					return counter.HasStarted;
				}
			}
			public bool HasEnded
			{
				get
				{
					return counter.HasEnded;
				}
			}

			public void Skip()
			{
				AddOnReady(() =>
				{
					counter.Skip();
				});
			}

			public void Update()
			{
				if(IsReady)
				{
					counter.Update();
				}
            }

			public Action<float> CallUpdate
			{
				get
				{
					return counter.CallUpdate;
				}
				set
				{
					counter.CallUpdate = value;
				}
			}
			public Action CallFront
			{
				set
				{
					counter.CallFront = value;
				}
			}
			public Action CallBack
			{
				set
				{
					counter.CallBack = value;
				}
			}
			public void AddCallFront(Action func)
			{
				counter.AddCallFront(func);
			}
			public float Counter
			{
				get
				{
					return counter.Counter;
				}
				set
				{
					counter.Counter = value;
				}
			}
			public float Duration
			{
				get
				{
					return counter.Duration;
				}
				set
				{
					counter.Duration = value;
				}
			}
			public Func<float, float> Easing
			{
				set
				{
					counter.Easing = value;
				}
			}
		}

		/// <summary>
		/// Base timer. Counter is elapsed time, Duration is its length and Easing shapes the
		/// normalized progress.
		/// </summary>
		public class UpdateCounter : ActionBehaviour, SyncActionBehaviour, ICounter, IEventCounter
		{
			//Members
			protected Callback callFront;
			protected Callback callBack;
			private Action<float> callUpdate;
			private float counter;
			private float duration;
			private Func<float, float> easing;

			//Methods
			public UpdateCounter()
			{
				callFront = new Callback();
				callBack = new Callback();
				callUpdate = (float t) => { };
				easing = (float t) => { return t; };
				counter = 0;
				duration = 0;
			}
			public bool HasStarted
			{
				get
				{
					return callFront.Status;
				}
			}
			public bool HasEnded
			{
				get
				{
					return callBack.Status;
				}
			}
			public bool IsReady
			{
				get
				{
					return true;
				}
			}

			public float Counter
			{
				get
				{
					return counter;
				}
				set
				{
					counter = value;
				}
			}
			public float Duration
			{
				get
				{
					return duration;
				}
				set
				{
					duration = value;
				}
			}

			public Func<float, float> Easing
			{
				set
				{
					easing = value;
				}
			}

			public Action<float> CallUpdate
			{
				get
				{
					return callUpdate;
				}
				set
				{
					callUpdate = value;
				}
			}
			public Action CallFront
			{
				set
				{
					callFront.Action = value;
				}
			}
			public Action CallBack
			{
				set
				{
					callBack.Action = value;
				}
			}
			public void AddCallFront(Action action)
			{
				callFront.AddAction(action);
			}
			public void AddCallBack(Action action)
			{
				callBack.AddAction(action);
			}

			public void AddOnReady(Action action)
			{
				// Always ready, so the action runs at once.
				action.Call();
			}

			public float Normalized
			{
				get
				{
					// Example: counter 0.5 with duration 2 gives easing(0.25). A duration of zero
					// or less yields 1 without calling easing.
					return duration <= 0 ? 1 : easing(Mathf.Clamp01(counter / duration));
				}
			}

			public virtual void Skip()
			{
				OnEnd();
			}

			/// <summary>
			/// Reports easing(1) and then fires the back callback. Because _Call fires the front
			/// callback too, a counter skipped before it starts still runs its front actions first.
			/// </summary>
			protected virtual void OnEnd()
			{
				_Call(easing(1));
				callBack.Call();
			}
			
			protected virtual void _Call(float t)
			{
				callFront.Call();
				CallUpdate.Call(t);
			}
			public virtual void Call(float t)
			{
				// Decides by the raw counter, not by t. On the first Update the counter is 0, so
				// nothing fires unless duration is 0 or less, in which case the counter ends
				// immediately.
				if (counter >= duration)
				{
					OnEnd();
				}
				else if (counter > 0)
				{
					_Call(t);
				}
			}
			public virtual void Update()
			{
				// Progress is reported before the time is added, so each frame reports the
				// progress reached by the previous frame's increment.
				Call(Normalized);
				counter += Time.deltaTime;
			}
		}
	}
}
