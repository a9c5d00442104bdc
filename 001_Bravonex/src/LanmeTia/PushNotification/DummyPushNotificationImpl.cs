/*
 * Stands in for platforms without push support: Register always raises the failure event at once,
 * synchronously.
 */
using UnityEngine;

namespace LanmeTia.PushNotification
{
    public class DummyPushNotificationImpl : IPushNotificationImpl
    {
        public event System.Action<string> OnRegisterCompleted;
        public event System.Action<string> OnRegisterFailed;

        public DummyPushNotificationImpl() { }

        public void Register() {
            OnRegisterFailed("Not supported platform.");
        }
    }
}
