/*
 * One-shot event that carries an item. Actions are queued until Call stores the item, invokes them
 * once and drops them. After that, AddAction runs a new action at once with the stored item. Clear
 * rearms the event.
 */
using System;

namespace Bravonex
{
    namespace Helper
    {
        public class Callback<Type> where Type : class
        {
            private Type item;
            private Action<Type> action;

			public Callback()
			{
			}
			public Callback(Action<Type> action)
			{
				this.action = action;
			}
			public Type Item
            {
                get
                {
                    return item;
                }
                set
                {
                    item = value;
                }
            }

            public bool Status
            {
                get
                {
                    return item != null;
                }
            }

            public Action<Type> Action
            {
                set
                {
                    action = value;
                }
            }

            /// <summary>
            /// While Status is true, the action is not kept. It runs immediately with the stored
            /// item.
            /// </summary>
            public void AddAction(Action<Type> _action)
            {
                if (!Status)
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
                    _action.Call(item);
                }
            }
            /// <summary>
            /// The item is stored before the actions run. If the item is null, Status stays false,
            /// so later AddAction calls queue again instead of running.
            /// </summary>
            public void Call(Type item)
            {
                action.Call(this.item = item);
                action = null;
            }
            public void Clear()
            {
                item = null;
                action = null;
            }
        }
    }
}
