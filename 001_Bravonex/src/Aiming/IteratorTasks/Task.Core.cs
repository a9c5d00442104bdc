/*
 * Untyped iterator task: an IEnumerator that steps its Routine, records errors thrown by it, and
 * runs the completion or error callbacks once it ends. It can be handed to StartCoroutine (the
 * routine's own yields, such as WaitForSeconds, pass through Current) or to an ITaskScheduler.
 * ContinuationTaskInternal steps a first task and then the task a factory builds after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Aiming.IteratorTasks
{
    public class Task : IEnumerator
    {
        private List<Exception> _errors = new List<Exception>();
        private List<Action<Task>> _onComplete = new List<Action<Task>>();
        private List<Action<Exception>> _onError = new List<Action<Exception>>();

        protected IEnumerator Routine { get; set; }

        public TaskStatus Status { get; private set; }

        /// <summary>
        /// The error the routine threw, an AggregateException when there were several, or null.
        /// </summary>
        public Exception Error
        {
            get
            {
                if (_errors.Count == 0) return null;
                if (_errors.Count == 1) return _errors[0];
                return new AggregateException(_errors);
            }
        }

        public bool IsDone
        {
            get { return Status == TaskStatus.RanToCompletion || Status == TaskStatus.Faulted || Status == TaskStatus.Canceled; }
        }

        public Task() { Status = TaskStatus.Created; }

        internal Task(TaskStatus status) { Status = status; }

        public Task(IEnumerator routine) : this() { Routine = routine; }

        public Task(Func<IEnumerator> starter) : this() { Routine = starter(); }

        public static Task<T> Return<T>(T result) { return new Task<T>(result); }

        public virtual object Current
        {
            get { return Routine == null ? null : Routine.Current; }
        }

        public virtual bool MoveNext()
        {
            if (IsDone) return false;
            Status = TaskStatus.Running;
            try
            {
                if (Routine != null && Routine.MoveNext()) return true;
            }
            catch (Exception e)
            {
                AddError(e);
            }
            Complete();
            return false;
        }

        public void Reset() { throw new NotSupportedException(); }

        protected void AddError(Exception e)
        {
            _errors.Add(e);
        }

        /// <summary>
        /// Ends the task: the error callbacks run when an error was recorded (a TaskCanceledException,
        /// as a cancelled token throws, makes it Canceled), else the completion callbacks.
        /// </summary>
        protected void Complete()
        {
            if (IsDone) return;
            Status = _errors.Count == 0 ? TaskStatus.RanToCompletion : Error is TaskCanceledException ? TaskStatus.Canceled : TaskStatus.Faulted;
            if (Status != TaskStatus.RanToCompletion)
            {
                var error = Error;
                foreach (var callback in _onError) callback(error);
            }
            else
            {
                foreach (var callback in _onComplete) callback(this);
            }
            _onComplete.Clear();
            _onError.Clear();
        }

        public Task OnComplete(Action<Task> callback)
        {
            if (Status == TaskStatus.RanToCompletion) callback(this);
            else if (!IsDone) _onComplete.Add(callback);
            return this;
        }

        /// <summary>
        /// The callback runs for an error of type TException (the aggregate's errors are looked at
        /// one by one).
        /// </summary>
        public Task OnError<TException>(Action<TException> callback) where TException : Exception
        {
            Action<Exception> handler = e =>
            {
                var aggregate = e as AggregateException;
                var errors = aggregate != null ? aggregate.Exceptions : new[] { e };
                foreach (var error in errors)
                {
                    if (error is TException) callback((TException)error);
                }
            };
            if (IsDone && Status != TaskStatus.RanToCompletion) handler(Error);
            else if (!IsDone) _onError.Add(handler);
            return this;
        }

        public Task Start(ITaskScheduler scheduler)
        {
            scheduler.QueueTask(this);
            return this;
        }

        public Task ContinueWithTask(Func<Task> continuation)
        {
            return new ContinuationTask(this, continuation);
        }
    }

    /// <summary>
    /// Steps firstTask to its end, then (unless it failed) the task that continuation builds,
    /// reporting an error and the end through the owner's callbacks.
    /// </summary>
    internal class ContinuationTaskInternal
    {
        private Task _current;
        private Func<Task> _continuation;
        private Action<Exception> _addError;
        private Action _complete;

        public Task LastTask { get; private set; }

        internal ContinuationTaskInternal(Task firstTask, Func<Task> continuation, Action<Exception> addError, Action complete)
        {
            LastTask = _current = firstTask;
            _continuation = continuation;
            _addError = addError;
            _complete = complete;
        }

        public object Current
        {
            get { return _current == null ? null : _current.Current; }
        }

        public bool MoveNext()
        {
            if (_current == null) return false;
            if (_current.MoveNext()) return true;
            if (_current.Error == null && _continuation != null)
            {
                LastTask = _current = _continuation();
                _continuation = null;
                return true;
            }
            if (_current.Error != null) _addError(_current.Error);
            _current = null;
            _complete();
            return false;
        }
    }
}
