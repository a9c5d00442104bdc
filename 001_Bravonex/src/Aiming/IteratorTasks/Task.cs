/*
 * Typed iterator task that carries a result of type T and chains continuations onto it. A task is
 * driven step by step through its Routine; the result is set either by a constructor or by a
 * callback the routine invokes, and continuations read it through Result, which rethrows any
 * stored error.
 */
using System;
using System.Collections;

namespace Aiming.IteratorTasks
{
    public class Task<T> : Task
    {
        protected T _result;

        internal Task() : base() { }

        /// <summary>
        /// The task is complete on creation, and Result returns the given value without running a
        /// routine.
        /// </summary>
        internal Task(T result) : base(TaskStatus.RanToCompletion)
        {
            this._result = result;
        }

        public Task(Func<Action<T>, IEnumerator> starter)
        {
            // The starter receives a callback that stores its argument as the result, so the
            // routine must call it before finishing or Result stays default.
            Routine = starter(r => _result = r);
        }

        public Task<U> ContinueWith<U>(Func<T, U> func, bool asParallel = true)
        {
            // asParallel true runs func on a pool thread through ContinuationParallelTask; false
            // runs it inline on the task loop in FuncTask.
            if (asParallel)
                return new ContinuationTask1<T, U>(this, (x) => new LanmeTia.ContinuationParallelTask<T, U>(func, x));
            else
                return new ContinuationTask1<T, U>(this, (x) => new LanmeTia.FuncTask<T, U>(func, x));
        }

        public Task ContinueWith(Action<T> action, bool asParallel = true)
        {
            if (asParallel)
                return this.ContinueWithTask((x) => new LanmeTia.ContinuationParallelTask<T>(action, x));
            else
                return this.ContinueWithTask((x) => new LanmeTia.ActionTask<T>(action, x));
        }

        public Task ContinueWithTask(Func<T, Task> continuation)
        {
            return new ContinuationTask(this, () =>
            {
                // The result is read first, then the field is cleared and a collection forced, so
                // afterwards this task's Result reads default(T).
                var args = this.Result;
                this._result = default(T);
                GC.Collect();
                return continuation(args);
            });
        }

        public Task ContinueWith(Func<T, IEnumerator> continuation)
        {
            return base.ContinueWithTask(() => new Task(continuation(this.Result)));
        }

        public Task<U> ContinueWithTask<U>(Func<T, Task<U>> continuation)
        {
            return new ContinuationTask<U>(this, () =>
            {
                return continuation(this.Result);
            });
        }

        public Task<U> ContinueWith<U>(Func<T, Action<U>, IEnumerator> continuation)
        {
            var task = new Func<T, Task<U>>((x) => new Task<U>(a => continuation(x, a)));
            return this.ContinueWithTask(task);
        }

        public virtual T Result
        {
            get 
            {
                if (Error != null)
                    throw Error;
                return _result;
            }
        }

        // linq

        public Task<T> OnComplete(Action<Task<T>> callback)
        {
            base.OnComplete(t => callback(this));
            return this;
        }

        Task<T> Check()
        {
            if (Error != null)
                throw Error;
            return this;
        }

        public Task<U> Select<U>(Func<T, U> selector)
        {
            return this.ContinueWithTask(x => Return(selector(x)));
        }
    }
}
