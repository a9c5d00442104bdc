// Stand-in for the Java class jp.co.lanmetia.unity.google.GcmUtility: registers with a push service that this machine does not have, giving a registration id made from the sender id and the device.
using System;
using UnityEngine;

namespace JavaPlugins
{
    public static class GcmUtility
    {
        static string registrationId, error;
        /// <summary>How many times the game asked whether Play services are there.</summary>
        public static int PlayServicesChecks;

        /// <summary>A sender id is a project number: anything else fails, as the service would.</summary>
        public static void registerInBackground(string senderId)
        {
            registrationId = null;
            error = null;
            long n;
            if (string.IsNullOrEmpty(senderId) || !long.TryParse(senderId, out n)) { error = "INVALID_SENDER"; return; }
            registrationId = "gcm:" + senderId + ":" + SystemInfo.deviceUniqueIdentifier;
        }
        public static string getError() { return error; }
        public static string getRegistrationId() { return registrationId; }
        public static bool checkPlayServices() { PlayServicesChecks++; return true; }
    }

    public static class JavaPluginRegistry
    {
        /// <summary>Hands each stand-in to AndroidJavaClass under its Java class's name.</summary>
        public static void RegisterAll()
        {
            AndroidJavaObject.Registry["jp.co.lanmetia.unity.google.GcmUtility"] = typeof(GcmUtility);
            AndroidJavaObject.Registry["jp.co.lanmetia.unity.amazon.AdmUtility"] = typeof(AdmUtility);
            AndroidJavaObject.Registry["jp.co.lanmetia.unity.Utility"] = typeof(Utility);
            AndroidJavaObject.Registry["jp.co.lanmetia.unity.ShareUtil"] = typeof(ShareUtil);
            AndroidJavaObject.Registry["jp.co.lanmetia.unity.AlarmUtility"] = typeof(AlarmUtility);
        }
    }
}
