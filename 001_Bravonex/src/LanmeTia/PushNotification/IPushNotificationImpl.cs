/*
 * Declares push registration that reports success or failure through string events.
 */
using System;

namespace LanmeTia.PushNotification
{
	public interface IPushNotificationImpl
	{
		event Action<string> OnRegisterCompleted;
		event Action<string> OnRegisterFailed;

		void Register();
	}
}
