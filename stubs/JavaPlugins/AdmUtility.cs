// Stand-in for the Java class jp.co.lanmetia.unity.amazon.AdmUtility: registers with Amazon Device Messaging, which this machine does not have, giving a registration id made from the device.
using UnityEngine;

namespace JavaPlugins
{
    public static class AdmUtility
    {
        static string registrationId;

        /// <summary>Starts the registration; true when it could start.</summary>
        public static bool register()
        {
            registrationId = "adm:" + SystemInfo.deviceUniqueIdentifier;
            return true;
        }
        public static string getRegistrationId() { return registrationId; }
    }
}
