/*
 * Queues actions from any thread and runs them on the main loop by subscribing to the dispatcher's
 * update event, with each handler call running at most one action. Failures are logged rather than
 * thrown, and the handler unsubscribes itself the first time it finds the queue empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LanmeTia
{
    public static class RunInMainThread
    {
        static Queue<Action> queue = new Queue<Action>();

        public static void Enqueue(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
            }

            LanmeTiaEventDispatcher.Instance.onUpdate += Instance_onUpdate;
        }

        static void Instance_onUpdate(object sender, CustomEventArgs<string> a)
        {
            if (queue.Count > 0)
            {
                Action action;
                lock (queue)
                {
                    action = queue.Dequeue();
                }

                try
                {
                    action();
                }
                catch (System.Exception e)
                {
                    // Logging here keeps one failing action from stopping the ones queued after
                    // it.
                    UnityEngine.Debug.LogException(e);
                }
            }
            else
            {
                LanmeTiaEventDispatcher.Instance.onUpdate -= Instance_onUpdate;
            }
        }
    }
}
