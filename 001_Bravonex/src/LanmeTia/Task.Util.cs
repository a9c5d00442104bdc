/*
 * Concrete task kinds built on Task and Task<T>, each setting Routine to an iterator that the task
 * loop steps. Action and func tasks run their delegate inline on the first step, and wait tasks
 * poll a frame count or an IIsDone flag. Parallel tasks hand work to a thread-pool thread and poll
 * a volatile done flag each step until it is set, then copy any result back, or throw the error the
 * work threw, on the thread that steps the routine.
 */
using System;
using System.Collections;
using LanmeTia.Threading;
using UnityEngine;
using Aiming.IteratorTasks;

namespace LanmeTia
{
    public class ActionTask : Task
    {
        Action action;

        public ActionTask(Action action)
        {
            this.action = action;
            // The action runs only when the routine is first stepped, not at construction; the
            // trailing yield makes completion take one more step.
            base.Routine = this.invoke();
        }

        IEnumerator invoke()
        {
            action();
            yield return null;
        }
    }

    public class ActionTask<T> : Task
    {
        Action<T> action;
        T arg;

        public ActionTask(Action<T> action, T arg)
        {
            this.action = action;
            this.arg = arg;
            // The argument is stored now, so a later reassignment of the caller's variable is not
            // seen by the action.
            base.Routine = this.invoke();
        }

        IEnumerator invoke()
        {
            action(arg);
            yield return null;
        }
    }

    public class FuncTask<T> : Task<T>
    {
        Func<T> func;

        public FuncTask(Func<T> func)
        {
            this.func = func;
            // _result is set during the first step, so Result reads default(T) until the routine
            // has run.
            base.Routine = this.invoke();
        }

        IEnumerator invoke()
        {
            _result = func();
            yield return null;
        }
    }

    public class FuncTask<T, U> : Task<U>
    {
        Func<T, U> func;
        T arg;

        public FuncTask(Func<T, U> func, T arg)
        {
            this.func = func;
            this.arg = arg;
            base.Routine = this.invoke();
        }

        IEnumerator invoke()
        {
            _result = func(arg);
            yield return null;
        }
    }

    public class WaitTask : Task
    {
        public WaitTask(int frameCount)
        {
            // Yields once per counted frame: 3 gives three empty steps before the task ends, and 0
            // or a negative count ends it at once.
            Routine = wait(frameCount);
        }

        static IEnumerator wait(int frameCount)
        {
            for (int i = 0; i < frameCount; i++)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Waits for an object's IsDone flag, optionally bounded by a timeout.
    /// </summary>
    public class WaitTask<T> : Task<T> where T : IIsDone
    {
        public WaitTask(T obj)
        {
            Routine = watch(obj);
            // The result is the watched object itself, available as soon as the task exists.
            _result = obj;
        }

        public WaitTask(T obj, ulong timeout)
        {
            Routine = watch(obj, timeout);
            _result = obj;
        }

        static IEnumerator watch(T obj, ulong timeout)
        {
            ulong time = 0;
            ulong timetick = (ulong)Mathf.Max(Application.targetFrameRate, 0);
            timetick += 1;                                          // magic number

            // Each step adds targetFrameRate plus one to time until it reaches timeout; with a
            // frame rate of 30 and timeout 100, time goes 31, 62, 93, 124, so the loop yields four
            // times unless the object finishes first. The default rate of -1 counts as 0, so each
            // step adds one.
            while (!obj.IsDone && time < timeout)
            {
                time += timetick;
                yield return null;
            }
        }

        static IEnumerator watch(T obj)
        {
            // There is no timeout here: if IsDone never turns true, the task never completes.
            while (!obj.IsDone)
            {
                yield return null;
            }
        }
    }

    public class ParallelTask : Task
    {
        /// <summary>
        /// State handed to the pool thread; done is volatile so the routine's polling sees the
        /// write made on the other thread.
        /// </summary>
        class Wait
        {
            public Action action;
            public Exception error;
            public volatile bool done;
        }

        volatile Wait wait;
        /// <summary>
        /// Holds the shared WaitCallback weakly, so one delegate is reused while it is alive and
        /// rebuilt after it is collected.
        /// </summary>
        static System.WeakReference reference;

        static void threadWork(object obj)
        {
            var wait = obj as Wait;
            if (wait != null)
            {
                try
                {
                    wait.action();
                }
                catch (Exception e)
                {
                    wait.error = e;
                }
            }
            wait.done = true;
        }

        static System.Threading.WaitCallback waitCallback
        {
            get
            {
                if (reference == null)
                {
                    var temp = new System.Threading.WaitCallback(threadWork);
                    reference = new System.WeakReference(temp);
                    return temp;
                }

                var target = reference.Target as System.Threading.WaitCallback;
                if (target == null)
                {
                    reference.Target = target = new System.Threading.WaitCallback(threadWork);
                }
                return target;
            }
        }

        public ParallelTask(Action action)
        {
            wait = new Wait();
            wait.action = action;
            Routine = Work();
        }

        IEnumerator Work()
        {
            // The work is queued when the routine is first stepped, not at construction.
            waitCallback.Queue(wait);

            yield return null;

            // Polled once per step; the loop exits on the first step that sees done set.
            while (!wait.done)
            {
                yield return null;
            }
            if (wait.error != null)
            {
                throw wait.error;
            }

            // Dropping the state lets the action and anything it captured be collected once the
            // work is done.
            wait = null;

            yield return null;
        }
    }

    /// <summary>
    /// Same polling scheme as ParallelTask, with func's return value carried back.
    /// </summary>
    public class ParallelTask<T> : Task<T>
    {
        class Wait
        {
            public Func<T> func;
            public T result;
            public Exception error;
            public volatile bool done;
        }

        volatile Wait wait;
        static System.WeakReference reference;

        static void threadWork(object obj)
        {
            var wait = obj as Wait;
            if (wait != null)
            {
                // The return value is stored on the pool thread; the routine copies it into
                // _result only after it sees done.
                try
                {
                    wait.result = wait.func();
                }
                catch (Exception e)
                {
                    wait.error = e;
                }
            }
            wait.done = true;
        }

        static System.Threading.WaitCallback waitCallback
        {
            get
            {
                if (reference == null)
                {
                    var temp = new System.Threading.WaitCallback(threadWork);
                    reference = new System.WeakReference(temp);
                    return temp;
                }

                var target = reference.Target as System.Threading.WaitCallback;
                if (target == null)
                {
                    reference.Target = target = new System.Threading.WaitCallback(threadWork);
                }
                return target;
            }
        }

        public ParallelTask(Func<T> func)
        {
            wait = new Wait();
            wait.func = func;
            Routine = Work();
        }

        IEnumerator Work()
        {
            waitCallback.Queue(wait);

            yield return null;

            while (!wait.done)
            {
                yield return null;
            }
            if (wait.error != null)
            {
                throw wait.error;
            }

            // Copied on the stepping thread, so Result is filled only once the work has finished.
            _result = wait.result;
            wait = null;

            yield return null;
        }
    }

    /// <summary>
    /// Like ParallelTask, but passes a data value, captured at construction, to the action on the
    /// pool thread.
    /// </summary>
    public class ContinuationParallelTask<T> : Task
    {
        class Wait
        {
            public T data;
            public Action<T> action;
            public Exception error;
            public volatile bool done;
        }

        volatile Wait wait;
        static System.WeakReference reference;

        static void threadWork(object obj)
        {
            var wait = obj as Wait;
            if (wait != null)
            {
                try
                {
                    wait.action(wait.data);
                }
                catch (Exception e)
                {
                    wait.error = e;
                }
            }
            wait.done = true;
        }

        static System.Threading.WaitCallback waitCallback
        {
            get
            {
                if (reference == null)
                {
                    var temp = new System.Threading.WaitCallback(threadWork);
                    reference = new System.WeakReference(temp);
                    return temp;
                }

                var target = reference.Target as System.Threading.WaitCallback;
                if (target == null)
                {
                    reference.Target = target = new System.Threading.WaitCallback(threadWork);
                }
                return target;
            }
        }

        public ContinuationParallelTask(Action<T> action, T data)
        {
            wait = new Wait();
            wait.action = action;
            wait.data = data;
            Routine = Work();
        }

        IEnumerator Work()
        {
            waitCallback.Queue(wait);

            yield return null;

            while (!wait.done)
            {
                yield return null;
            }
            if (wait.error != null)
            {
                throw wait.error;
            }

            wait = null;

            yield return null;
        }
    }

    /// <summary>
    /// Like ParallelTask&lt;T&gt;, but passes the captured data value to func and keeps its return
    /// as the result; Task&lt;T&gt;.ContinueWith uses it when asParallel is true.
    /// </summary>
    public class ContinuationParallelTask<T, TResult> : Task<TResult>
    {
        class Wait
        {
            public T data;
            public TResult result;
            public Func<T, TResult> func;
            public Exception error;
            public volatile bool done;
        }

        volatile Wait wait;
        static System.WeakReference reference;

        static void threadWork(object obj)
        {
            var wait = obj as Wait;
            if (wait != null)
            {
                try
                {
                    wait.result = wait.func(wait.data);
                }
                catch (Exception e)
                {
                    wait.error = e;
                }
            }
            wait.done = true;
        }

        static System.Threading.WaitCallback waitCallback
        {
            get
            {
                if (reference == null)
                {
                    var temp = new System.Threading.WaitCallback(threadWork);
                    reference = new System.WeakReference(temp);
                    return temp;
                }

                var target = reference.Target as System.Threading.WaitCallback;
                if (target == null)
                {
                    reference.Target = target = new System.Threading.WaitCallback(threadWork);
                }
                return target;
            }
        }

        public ContinuationParallelTask(Func<T, TResult> func, T data)
        {
            wait = new Wait();
            wait.func = func;
            wait.data = data;
            Routine = Work();
        }

        IEnumerator Work()
        {
            waitCallback.Queue(wait);

            yield return null;

            while (!wait.done)
            {
                yield return null;
            }
            if (wait.error != null)
            {
                throw wait.error;
            }

            // Until this line runs, Result reads default(TResult), even if the pool thread has
            // already finished.
            _result = wait.result;
            wait = null;

            yield return null;
        }
    }
}
