/*
 * One-shot latch. Actions accumulate until Call sets Status to true, runs them once and drops
 * them. Any action added afterwards runs immediately. Clear resets the latch and discards pending
 * actions.
 */
using System;

namespace Bravonex
{
    namespace Helper
    {
        public class Callback
        {
            private bool status;
            private Action action;

            public Callback()
            {
            }
            public Callback(Action action)
            {
                this.action = action;
            }
            public bool Status
            {
                get
                {
                    return status;
                }
                // Only a false-to-true change has an effect. Setting false does nothing, and a
                // second true does not rerun the actions, so Clear is the only way back.
                set
                {
                    if (!status && value)
                    {
                        status = value;
                        action.Call();
                        action = null;
                    }
                }
            }

            /// <summary>
            /// Replaces all queued actions, including ones added with AddAction.
            /// </summary>
            public Action Action
            {
                set
                {
                    action = value;
                }
            }

            public void AddAction(Action _action)
            {
                if (!status)
                {
                    if (action == null)
                    {
                        action = _action;
                    }
                    else if (_action != null)
                    {
                        action += _action;
                    }
                }
				else
				{
					_action.Call();
				}
            }

            public void Call()
            {
                Status = true;
            }
            public void Clear()
            {
                status = false;
                action = null;
            }
        }
    }
}
