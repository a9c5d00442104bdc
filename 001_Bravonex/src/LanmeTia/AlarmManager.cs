using System;
using UnityEngine;
using LanmeTia.PushNotification;

namespace LanmeTia
{

	/// <summary>
	/// Writing System.Object in full keeps the sender type unambiguous against any other Object
	/// type in scope.
	/// </summary>
	public delegate void CustomEventHandler<T> (System.Object sender, CustomEventArgs<T> a);

	public interface ILanmeTiaEventDispatcher
	{
		/// <summary>
		/// Occurs when on pause -> called OnApplicationPause(true).
		/// </summary>
		event CustomEventHandler<string> onPause;
		/// <summary>
		/// Occurs when on quit -> called OnApplicationQuit.
		/// </summary>
		event CustomEventHandler<string> onQuit;
		/// <summary>
		/// Occurs when on resume -> called OnApplicationPause(false). If leave application without any pause, this event is ignore.
		/// </summary>
		event CustomEventHandler<string> onResume;
		/// <summary>
		/// Occurs every Update. Only this is default use event. 
		/// </summary>
		event CustomEventHandler<string> onUpdate;
	}
}
