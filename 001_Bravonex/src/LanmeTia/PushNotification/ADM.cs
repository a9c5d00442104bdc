/*
 * Registers the device with Amazon Device Messaging through a Java helper and reports the outcome
 * through two events. Register asks the helper to start registration. If that call throws or
 * returns false, the failure event fires at once. Otherwise a task polls for the registration id
 * and raises success or failure when it ends.
 */
using UnityEngine;
using System.Collections;
using Aiming.IteratorTasks;

namespace LanmeTia.PushNotification {
    public class ADM : IPushNotificationImpl {

        public event System.Action<string> OnRegisterCompleted;
        public event System.Action<string> OnRegisterFailed;

        public ADM() {
        }

        public void Register() {
            var admUtility = new AndroidJavaClass("jp.co.lanmetia.unity.amazon.AdmUtility");
            bool started = false;
            try { 
                started = admUtility.CallStatic<bool>("register");
            }
            catch ( System.Exception ) {
                OnRegisterFailed("ADM is not supported.");
                return;
            }
            if ( started ) {
                new Task<string>( waitForRegistration )
                .OnComplete((t) => {
                    OnRegisterCompleted(t.Result);
                })
                .OnError<System.Exception>((e)=>{
                    Debug.LogException(e);
                    OnRegisterFailed(e.Message);
                })
                .Start(LanmeTiaPushNotification.Instance);
            }
            else {
                OnRegisterFailed("ADM is not supported.");
            }
        }

        private IEnumerator waitForRegistration(System.Action<string> onComplete) {
            var AdmUtility = new AndroidJavaClass("jp.co.lanmetia.unity.amazon.AdmUtility");
            var id = default(string);
            // Polls every half second until the helper returns a non-empty id. The wait follows
            // each read, so an id found on the third read is reported after about 1.5 seconds.
            while ( string.IsNullOrEmpty(id) ) {
                id = AdmUtility.CallStatic<string>("getRegistrationId");
                
                yield return new WaitForSeconds(0.5f);
            }
            
            onComplete( id );
            yield return null;
        }
    }
}
