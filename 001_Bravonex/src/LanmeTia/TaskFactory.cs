/*
 * Picks a task kind from the argument shape: actions and funcs, with or without a data value, run
 * on a pool thread; an IEnumerator, or a starter producing one, runs on the task loop; a starter
 * taking a result callback gives a typed routine task; a plain value gives a task already complete
 * with it.
 */
using System;
using System.Collections;
using Aiming.IteratorTasks;

namespace LanmeTia
{
    public class TaskFactory
    {
        public static Task Create(Action action)
        {
            return new ParallelTask(action);
        }

        public static Task Create<T>(Action<T> action, T data)
        {
            return new ContinuationParallelTask<T>(action, data);
        }

        public static Task Create(IEnumerator routine)
        {
            return new Task(routine);
        }

        public static Task Create(Func<IEnumerator> starter)
        {
            return new Task(starter);
        }

        public static Task<TResult> Create<TResult>(Func<Action<TResult>, IEnumerator> starter)
        {
            return new Task<TResult>(starter);
        }

        public static Task<TResult> Create<TResult>(Func<TResult> func)
        {
            return new ParallelTask<TResult>(func);
        }

        public static Task<TResult> Create<T, TResult>(Func<T, TResult> func, T data)
        {
            return new ContinuationParallelTask<T, TResult>(func, data);
        }

        public static Task<TResult> Create<TResult>(TResult result)
        {
            return new Task<TResult>(result);
        }
    }
}
