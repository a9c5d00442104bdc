/*
 * Android alarm backend that forwards setting and clearing alarms to a Java helper class through
 * Unity's JNI bridge.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace LanmeTia {
public class AndroidAlarm : IAlarmManagerImpl{
	/// ---------------------------------------------------------------
	/// <summary>アラームをセットします。</summary>
	/// <details>拡張子別時間指定バージョン</details>	
	/// ---------------------------------------------------------------
	public void Register(System.DateTime time, string title, string text, string icon, string sound){
		// Strips a trailing extension, so "icon.png" becomes "icon" and "a.b.ogg" becomes "a.b"; a
		// name without a dot passes through unchanged.
		icon  = Regex.Replace(icon, @"\.[a-zA-Z0-9]*$", string.Empty);
		sound = Regex.Replace(sound, @"\.[a-zA-Z0-9]*$", string.Empty);
		AndroidJavaClass AUCls = new AndroidJavaClass("jp.co.lanmetia.unity.AlarmUtility");
		// Only the hour and minute of time reach the Java side; its date part is not passed.
		AUCls.CallStatic("setAlarm", time.Hour, time.Minute, title, text, icon, sound);
	}
	/// ---------------------------------------------------------------
	/// <summary>登録している全アラームを解除します</summary>
	/// ---------------------------------------------------------------
	public void UnRegister() {
		AndroidJavaClass AUCls = new AndroidJavaClass("jp.co.lanmetia.unity.AlarmUtility");
		AUCls.CallStatic("unsetAlarm");
	}
}
}
