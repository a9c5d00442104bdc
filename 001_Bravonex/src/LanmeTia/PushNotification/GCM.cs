/*
 * Registers the device with Google Cloud Messaging through a Java helper and reports the outcome
 * through two events. Register starts background registration on the Java side, then runs a task
 * that polls for an error or a registration id and dispatches success or failure. The constructor
 * also hooks the app resume event, so Play Services availability is checked each time the app
 * returns.
 */
using UnityEngine;
using System.Collections;
using Aiming.IteratorTasks;

namespace LanmeTia.PushNotification {
    public class GCM : IPushNotificationImpl {

        private string SENDER_ID;
        public event System.Action<string> OnRegisterCompleted;
        public event System.Action<string> OnRegisterFailed;

        public GCM(string sender_id) {
            this.SENDER_ID = sender_id;
            
            LanmeTiaEventDispatcher.Instance.onResume += Instance_onResume;
        }

        public void Register() {

            var gcmUtility = new AndroidJavaClass("jp.co.lanmetia.unity.google.GcmUtility");
            gcmUtility.CallStatic("registerInBackground", SENDER_ID);
            
            new Task<string>( waitForRegistration )
            .OnComplete((t) => {
                DispatchOnRegisterCompleted(t.Result);
            })
            .OnError<System.Exception>((e)=>{
                Debug.LogException(e);
                DispatchOnRegisterFailed(e.Message);
            })
            .Start(LanmeTiaPushNotification.Instance);
        }
        
        IEnumerator waitForRegistration(System.Action<string> onComplete) {
            var GcmUtility = new AndroidJavaClass("jp.co.lanmetia.unity.google.GcmUtility");
            var id = default(string);
            while( string.IsNullOrEmpty(id) ) {
                // The error is checked before every wait. A reported error is thrown out of the
                // task, and Register's OnError handler reports failures through
                // DispatchOnRegisterFailed.
                var error = GcmUtility.CallStatic<string>("getError");
                if( !string.IsNullOrEmpty(error) ) {
                    throw new System.Exception( error );
                }
                // Each round waits half a second, reads the id, then yields one more frame before
                // the loop tests it.
                yield return new WaitForSeconds(0.5f);
                id = GcmUtility.CallStatic<string>("getRegistrationId");
                yield return null;
            }
            onComplete( id );
            yield return null;
        }

        void DispatchOnRegisterFailed(string message) {
            // The null checks let registration run even when nothing has subscribed.
            if( OnRegisterFailed != null ) {
                OnRegisterFailed(message);
            }
        }
        
        void DispatchOnRegisterCompleted(string id) {
            if( OnRegisterCompleted != null ) {
                OnRegisterCompleted(id);
            }
        }
        
        void Instance_onResume (object sender, CustomEventArgs<string> a)
        {
            CheckPlayService();
        }

        private static bool CheckPlayService() {
            var gcmUtility = new AndroidJavaClass("jp.co.lanmetia.unity.google.GcmUtility");
            return gcmUtility.CallStatic<bool>("checkPlayServices");
        }
    }
}
