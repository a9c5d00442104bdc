/*
 * Queues a WaitCallback with its state object on the .NET thread pool, discarding the returned
 * flag.
 */
using System.Collections.Generic;
using System.Threading;

namespace LanmeTia.Threading
{
    public static class Extensions
    {
        public static void Queue(this WaitCallback waitCallback, object state)
        {
            ThreadPool.QueueUserWorkItem(waitCallback, state);
        }
    }
}
