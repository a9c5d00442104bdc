/*
 * Settings asset loaded by its class name from a Resources folder; Load returns null when no such
 * asset exists.
 */
using UnityEngine;

public class LanmeTiaSetting : ScriptableObject 
{
    public LanmeTia.AndroidType AndroidType;
    public LanmeTia.DeviceType DeviceType;
    public string GCM_SENDER_ID = "1234567890";

    public static LanmeTiaSetting Load()
    {
        return Resources.Load<LanmeTiaSetting>(typeof(LanmeTiaSetting).Name);
    }
}
