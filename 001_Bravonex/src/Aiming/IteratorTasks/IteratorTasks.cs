/*
 * Provides a small coroutine-based task toolkit: cancellation tokens and their sources,
 * continuation tasks that run one iterator task after another, an aggregate exception, progress
 * reporting, a scheduler base and iterator helpers. A CancellationTokenSource hands out a token
 * that points back to it, so cancelling the source is seen through every copy of the token and
 * runs the handlers registered on it. Continuation tasks advance the first task to its end, then,
 * unless it failed, build the next task and advance that. At the end they copy its error or result
 * onto themselves and complete. Util builds and joins plain IEnumerator routines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Aiming.IteratorTasks {

    /// <summary>
    /// キャンセル判定オブジェクト.
    /// </summary>
    public struct CancellationToken {
        /// <summary>
        /// キャンセルが発生したソースオブジェクト.
        /// </summary>
        private CancellationTokenSource _source;

        /// <summary>
        /// Tokens that can be cancelled come only from a source; a default token has a null source.
        /// </summary>
        internal CancellationToken(CancellationTokenSource source) {
            _source = source;
        }
        
        /// <summary>
        /// 未設定状態のキャンセル判定オブジェクト.
        /// </summary>
        public static CancellationToken None = default(CancellationToken);
        
        /// <summary>
        /// キャンセルが要求されたかどうか
        /// </summary>
        public bool IsCancellationRequested {
            get {
                if ( _source == null ) return false;
                return _source.IsCancellationRequested;
            }
        }

        /// <summary>
        /// キャンセルが要求された際に呼び出すハンドラの登録
        /// </summary>
        /// <param name="onCanceled">呼び出すハンドラ</param>
        public void Register(Action onCanceled) {
            // Handlers are added to the source's Canceled event, so they run on every later Cancel
            // call; registering after a cancel has already happened does not run the handler.
            if(_source != null) { _source.Canceled += onCanceled; }
        }

        /// <summary>
        /// キャンセルが要求されていたら、例外を駆け出す.
        /// </summary>
        public void ThrowIfCancellationRequested() {
            if (IsCancellationRequested) {
                // Throws the reason given to Cancel(Exception) when there is one, otherwise a new
                // TaskCanceledException.
                throw _source.CancelReason != null ? _source.CancelReason : new TaskCanceledException();
            }
        }
    }
    
    
    /// <summary>
    /// キャンセル情報.
    /// </summary>
    public class CancellationTokenSource {
        /// <summary>
        /// キャンセルオブジェクトに登録されているイベントを呼び出す．
        /// </summary>
        internal event Action Canceled;

        /// <summary>
        /// キャンセル判定がない場合のキャンセル理由.
        /// </summary>
        private Exception _cancelReason;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public CancellationTokenSource() {
            // The token is created once here; every copy of it refers back to this source.
            this.Token = new CancellationToken(this);
        }

        /// <summary>
        /// キャンセル判定取得用.
        /// </summary>
        public CancellationToken Token { get; private set; }

        /// <summary>
        /// キャンセルされたかどうか.
        /// </summary>
        public bool IsCancellationRequested { get; private set; }

        /// <summary>
        /// キャンセルされた場合に行う処理判定を行う．
        /// </summary>
        public void Cancel() {

            // Handlers run before the flag is set, so a handler that reads IsCancellationRequested
            // during this call still sees false. Calling Cancel again runs the handlers again.
            if(Canceled != null) {
                Canceled();
            }

            this.IsCancellationRequested = true;            
        }

        /// <summary>
        /// キャンセル理由を指定してキャンセル処理を行う．
        /// </summary>
        /// <param name="cancelReason">キャンセル理由.</param>
        public void Cancel(Exception cancelReason) {
            // The reason is stored before cancelling so that ThrowIfCancellationRequested on any
            // token throws it; a null reason falls back to TaskCanceledException.
            _cancelReason = cancelReason;
            Cancel();
        }

        internal Exception CancelReason {
            get { return _cancelReason; }
        }
    }

    /// <summary>
    /// Runs a first task and then a task made by a factory, delegating every step to
    /// ContinuationTaskInternal. It passes that helper this task's AddError and Complete so the
    /// helper can report errors and completion on this wrapper.
    /// </summary>
    internal class ContinuationTask : Task {

        private ContinuationTaskInternal _inner;

        internal ContinuationTask(Task firstTask, Func<Task> continuation) {
            _inner = new ContinuationTaskInternal(firstTask, continuation, AddError, Complete);
        }

        public override object Current {
            get { return _inner.Current; }
        }

        public override bool MoveNext() {
            return _inner.MoveNext();
        }
    }

    internal class ContinuationTask<U> : Task<U> {
        
        private ContinuationTaskInternal _inner;
        
        internal ContinuationTask(Task firstTask, Func<Task<U>> continuation) {
            // The typed factory is wrapped so the helper sees a plain Func<Task>; the typed result
            // is recovered later from the last task.
            _inner = new ContinuationTaskInternal(firstTask, () => { return continuation(); }, AddError, Complete);
        }
        
        public override object Current {
            get { return _inner.Current; }
        }
        
        public override bool MoveNext() {
            return _inner.MoveNext();
        }
        
        public override U Result {
            get {
                // The result comes from whichever task the helper ran last; if that task is not a
                // Task<U>, default(U) is returned.
                Task<U> t = _inner.LastTask as Task<U>;
                if ( t != null ) return t.Result;
                else return default(U);
            }
        }
    }

    
    /// <summary>
    /// Two-phase continuation: currentTask starts as firstTask, then switches to the task that the
    /// continuation builds from firstTask's result.
    /// </summary>
    internal class ContinuationTask1<T, U> : Task<U> {
        private Task<T> firstTask;
        private Task<U> secondTask;
        private Func<T, Task<U>> continuation;

        private Task currentTask;

        internal ContinuationTask1(Task<T> firstTask, Func<T, Task<U>> continuation) {
            this.firstTask = firstTask;
            this.continuation = continuation;

            currentTask = firstTask;
        }

        /// <summary>
        /// After this clean-up, Current returns null.
        /// </summary>
        private void _complete() {
            
            // 参照をクリアして、最終的にGCしてもらう
            firstTask = null;
            secondTask = null;
            continuation = null;
            currentTask = null;
            
            Complete();
        }

        public override object Current {
            get { return currentTask == null ? null : currentTask.Current; }
        }

        public override bool MoveNext() {

            // Keeps stepping the active task; the phase logic below runs only once that task has
            // finished.
            if ( currentTask.MoveNext() ) {
                return true;
            }
            
            // An error in either phase is copied onto this task and ends it, without running the
            // continuation or reading a result.
            if ( currentTask.Error != null ) {
                AddError(currentTask.Error);
                _complete();
                return false;
            }

            // End of the first phase: build the second task from firstTask.Result and return true
            // so the caller keeps iterating. Clearing continuation sends the second task's end to
            // the else branch.
            if ( continuation != null ) {
                currentTask = secondTask = continuation(firstTask.Result);
                continuation = null; // 次以降は呼ばれない
                return true;
            }
            else {
                // End of the second phase without an error: its result becomes this task's result.
                _result = secondTask.Result;
                _complete();
                return false;
            }
        }
    }

    /// <summary>
    /// AggregateException.
    /// </summary>
    public class AggregateException : Exception {
        /// <summary>
        /// inner exceptions.
        /// </summary>
        private List<Exception> _exceptions;

        /// <summary>
        /// constructor.
        /// </summary>
        public AggregateException(List<Exception> exceptions) {
            // The given list is kept as it is, not copied.
            _exceptions = exceptions;
        }

        /// <summary>
        /// exceptions.
        /// </summary>
        public IEnumerable<Exception> Exceptions {
            // Returns a snapshot array, so callers cannot change the stored list through it.
            get { return _exceptions.ToArray(); }
        }

        /// <summary>
        /// message.
        /// </summary>
        public override string Message {
            get {
                // Example: one error gives that error's own message, three give
                // "AggregateException: 3 errors", and an empty list falls back to the base
                // message.
                int count = _exceptions.Count;
                if ( count == 1 ) {
                    return _exceptions[0].Message;
                }
                else if ( count > 1 ) {
                    return String.Format("AggregateException: {0} errors", count);
                }
                else {
                    return base.Message;
                }
            }
        }
    }
    
    /// <summary>
    /// Progress.
    /// </summary>
    public class Progress<T> : IProgress<T> {

        /// <summary>
        /// constructor.
        /// </summary>
        public Progress() {
        }

        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="onProgressChanged"></param>
        public Progress(Action<T> onProgressChanged) {
            ProgressChanged = onProgressChanged;
        }
        
        /// <summary>
        /// ProgressChanged
        /// </summary>
        public event Action<T> ProgressChanged;
        
        /// <summary>
        /// Reachable only through IProgress&lt;T&gt; because it is implemented explicitly; with no
        /// handler attached, the report is dropped.
        /// </summary>
        void IProgress<T>.Report(T value) {
            if ( ProgressChanged != null ) {
                ProgressChanged(value);
            }
        }
    }


    #region TaskCanceledException System.Threading.Tasksに存在しないモノたち


    /// <summary>
    /// TaskCanceledException.
    /// </summary>
    public class TaskCanceledException : OperationCanceledException {
        
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public TaskCanceledException() : base() {
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="message">メッセージ.</param>
        public TaskCanceledException(string message) : base(message) {
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="message">メッセージ.</param>
        /// <param name="innerException">内部例外.</param>
        public TaskCanceledException(string message, Exception innerException) : base(message, innerException) {
        }
    }


    /// <summary>
    /// TaskScheduler.
    /// </summary>
    public abstract class TaskScheduler {

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        protected TaskScheduler() {}

        /// <summary>
        /// Subclasses decide how a queued task is advanced.
        /// </summary>
        protected internal abstract void QueueTask(Task task);
    }
    #endregion

    #region それ以外


    /// <summary>
    /// IEnumerator作成する系
    /// </summary>
    /// <remarks>Enumeratorの扱いを楽にする実装</remarks>
    public static class Util{
        
        /// <summary>
        /// 空のコルーチン
        /// </summary>
        /// <returns></returns>
        public static IEnumerator EmptyRoutine() {
            // An enumerator over an empty array, so its first MoveNext returns false and the
            // routine ends at once.
            return new object[0].GetEnumerator();
        }    
            
        /// <summary>
        /// Both factories are called lazily: e2 is invoked only after e1's routine has run to its
        /// end and been disposed.
        /// </summary>
        public static IEnumerator Concat(Func<IEnumerator> e1, Func<IEnumerator> e2) {

            // using でいいのではと思ったけどusingできないらしい
            var x1 = e1();
            while( x1.MoveNext() ) {
                yield return x1.Current;
            }
            Dispose(x1);
            
            // using でいいのではと思ったけどusingできないらしい
            var x2 = e2();
            while( x2.MoveNext() ) {
                yield return x2.Current;
            }
            Dispose(x2);
        }

        /// <summary>
        /// IDisposableインターフェースを継承しているならそれを解放する
        /// </summary>
        /// <param name="obj"></param>
        public static void Dispose(object obj) {
            // Objects that are not IDisposable, including null, are ignored.
            var disposable = obj as IDisposable;
            if( disposable != null ) {
                disposable.Dispose();
            }
        }
    }

    #endregion

}
