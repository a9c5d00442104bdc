/*
 * Downloads a URL with Unity's WWW inside a coroutine-driven task, can retry on error, and turns
 * the finished response into a typed result. WWWTask owns the request loop. Its Routine is the
 * send iterator, which builds a WWW, yields it until done, asks Retry whether to go again, and
 * finally stores the last WWW as the task result. WWWTaskFactory chains a WWWTask through
 * ContinueWith with a small converter iterator. The converter reads one property of the finished
 * WWW, such as text or texture, and passes it on through its callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
 
namespace LanmeTia.Networking
{
    ////////////////////
    /// <summary>
    /// Action of WWW request
    /// </summary>
    public class WWWTask : Aiming.IteratorTasks.Task<WWW> {

        private string                  _url;
        private WWWForm                 _form;
        /// <summary>
        /// Remaining retries. Zero means no retry, and it is the default for the two-argument
        /// constructor. A positive count is decremented on each failed attempt, and a negative
        /// value retries forever.
        /// </summary>
        private int                     _retry;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="url">リクエストするURL</param>
        /// <param name="form">GET、POST（省略するとGET）</param>
        public WWWTask(string url, WWWForm form=null) {
            // Routine can be assigned before _url and _form because send is an iterator: none of
            // its body runs until the task is first advanced, after these fields are set. The
            // lambda stores the finished WWW as the task result.
            Routine = send( r=>{_result = r;} );
            _url = url;
            _form = form;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="url">リクエストするURL</param>
        /// <param name="retry">リトライ回数（負の値を指定すると無限ループ）</param>
        /// <param name="form">GET、POST（省略するとGET）</param>
         public WWWTask(string url, int retry, WWWForm form=null) {
            Routine = send( r=>{_result = r;} );
            _url = url;
            _form = form;
            _retry = retry;
        }
                
        /// <summary>
        /// リトライ処理
        /// </summary>
        /// <param name="www"></param>
        private bool Retry(WWW www) {
            // Retries only when retries remain and the finished request reported an error. Example
            // with _retry = 2: the first failure leaves 1 and retries, the second leaves 0 and
            // retries, and the third attempt's outcome is kept whatever it is, so at most three
            // requests are made.
            if (_retry == 0) {
                return false;
            } 
            else if ( !string.IsNullOrEmpty(www.error) ) {
                // Negative counts are never decremented, so they keep retrying for as long as
                // errors continue.
                if ( _retry > 0 ) {
                    _retry--;
                }
                // The failed request is released before the next one is built.
                www.Dispose();
                return true;
            } 
            
            return false;
        }

        /// <summary>
        /// リクエスト送信
        /// </summary>
        /// <param name="onComplete">完了字に呼び出すコールバック</param>
        private IEnumerator send(Action<WWW> onComplete) {
            WWW www;
            do {
                // A fresh WWW is built on every attempt; a form makes it a POST, otherwise it is a
                // GET.
                if(_form != null) {
                    www = new WWW(_url, _form);
                }
                else {
                    www = new WWW(_url);
                }

                // Yields the WWW itself on each step so whatever drives the task can wait on it;
                // the loop ends only once isDone is true.
                while( !www.isDone ) {
                    yield return www;
                }
                
            } while(Retry(www));

            onComplete(www);
            yield return null;
        }
       
    }


    /// <summary>
    /// Common WWW request method for TaskManager
    /// </summary>
    public static class WWWTaskFactory
    {
        /// <summary>
        /// リクエスト送信
        /// </summary>
        /// <param name="url">リクエストするURL</param>
        /// <param name="form">GET、POST（省略するとGET）</param>
        public static Aiming.IteratorTasks.Task<AssetBundle> AssetBundle(string url, WWWForm form=null) {
            // Uses the constructor without a retry count, so requests made through these factory
            // methods never retry.
            return new WWWTask(url, form).ContinueWith<AssetBundle>(assetBundle);
        }
        
        /// <summary>
        /// リクエスト送信
        /// </summary>
        /// <param name="url">リクエストするURL</param>
        /// <param name="form">GET、POST（省略するとGET）</param>
        public static Aiming.IteratorTasks.Task<AudioClip> AudioClip(string url, WWWForm form=null) {
            return new WWWTask(url, form).ContinueWith<AudioClip>(audioClip);
        }
        
        /// <summary>
        /// リクエスト送信
        /// </summary>
        /// <param name="url">リクエストするURL</param>
        /// <param name="form">GET、POST（省略するとGET）</param>
        public static Aiming.IteratorTasks.Task<byte[]> Bytes(string url, WWWForm form=null) {
            return new WWWTask(url, form).ContinueWith<byte[]>(bytes);
        }
        
        /// <summary>
        /// リクエスト送信
        /// </summary>
        /// <param name="url">リクエストするURL</param>
        /// <param name="form">GET、POST（省略するとGET）</param>
        public static Aiming.IteratorTasks.Task<string> Text(string url, WWWForm form=null) {
            return new WWWTask(url, form).ContinueWith<string>(text);
        }
        
        /// <summary>
        /// リクエスト送信
        /// </summary>
        /// <param name="url">リクエストするURL</param>
        /// <param name="form">GET、POST（省略するとGET）</param>
        public static Aiming.IteratorTasks.Task<Texture2D> Texture(string url, WWWForm form=null) {
            return new WWWTask(url, form).ContinueWith<Texture2D>(texture);
        }
        
        /// <summary>
        /// レスポンスをオーバーライドするメソッド
        /// </summary>
        /// <param name="www"></param>
        /// <param name="onComplete"></param>
        private static IEnumerator assetBundle(WWW www, Action<AssetBundle> onComplete) {
            // A failed request throws its error, so the task ends faulted; otherwise reads one
            // property of the finished WWW and hands it to the callback in a single step; the
            // trailing yield gives the routine one more step before it ends.
            if (!string.IsNullOrEmpty(www.error)) {
                throw new Exception(www.error);
            }
            onComplete(www.assetBundle);
            yield return null;
        }
        
        /// <summary>
        /// レスポンスをオーバーライドするメソッド
        /// </summary>
        /// <param name="www"></param>
        /// <param name="onComplete"></param>
        private static IEnumerator audioClip(WWW www, Action<AudioClip> onComplete) {
            if (!string.IsNullOrEmpty(www.error)) {
                throw new Exception(www.error);
            }
            onComplete(www.audioClip);
            yield return null;
        }
        
        /// <summary>
        /// レスポンスをオーバーライドするメソッド
        /// </summary>
        /// <param name="www"></param>
        /// <param name="onComplete"></param>
        private static IEnumerator bytes(WWW www, Action<byte[]> onComplete) {
            if (!string.IsNullOrEmpty(www.error)) {
                throw new Exception(www.error);
            }
            onComplete(www.bytes);
            yield return null;
        }
        
        /// <summary>
        /// レスポンスをオーバーライドするメソッド
        /// </summary>
        /// <param name="www"></param>
        /// <param name="onComplete"></param>
        private static IEnumerator text(WWW www, Action<string> onComplete) {
            if (!string.IsNullOrEmpty(www.error)) {
                throw new Exception(www.error);
            }
            onComplete(www.text);
            yield return null;
        }
        
        /// <summary>
        /// レスポンスをオーバーライドするメソッド
        /// </summary>
        /// <param name="www"></param>
        /// <param name="onComplete"></param>
        private static IEnumerator texture(WWW www, Action<Texture2D> onComplete) {
            if (!string.IsNullOrEmpty(www.error)) {
                throw new Exception(www.error);
            }
            onComplete(www.texture);
            yield return null;
        }
    }
}
