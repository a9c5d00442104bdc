// Stand-in for the Java class jp.co.lanmetia.unity.AlarmUtility: Android's alarm manager, holding the one daily notification the game sets.
using UnityEngine;

namespace JavaPlugins
{
    public static class AlarmUtility
    {
        public class Alarm
        {
            public int Hour, Minute;
            public string Title, Text, Icon, Sound;
        }

        /// <summary>The notification set, or null.</summary>
        public static Alarm Current;

        public static void setAlarm(int hour, int minute, string title, string text, string icon, string sound)
        {
            Current = new Alarm { Hour = hour, Minute = minute, Title = title, Text = text, Icon = icon, Sound = sound };
            Debug.Log("[alarm] " + hour + ":" + minute.ToString("00") + " " + title);
        }

        public static void unsetAlarm()
        {
            Current = null;
            Debug.Log("[alarm] unset");
        }
    }
}
