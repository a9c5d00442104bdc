/*
 * Declares platform calls that register a timed notification with title, text, icon and sound, and
 * that unregister it.
 */
using System;

namespace LanmeTia
{
	public interface IAlarmManagerImpl
	{
		// モバイル端末の場合に通知を配信する。
		void Register (DateTime time, string title, string text, string icon, string sound);
		// モバイル端末の場合に通知の配信を解除する。
		void UnRegister ();
	}
}
