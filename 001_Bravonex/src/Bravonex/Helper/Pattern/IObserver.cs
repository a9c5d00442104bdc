/*
 * Declares plain and typed observers: Add hands back an IReceiver, with or without a callback, and
 * Send dispatches with or without a message.
 */
using System;

namespace Bravonex.Helper.Pattern
{
	public interface IObserver
	{
		IReceiver Add ();
		IReceiver Add (Action callback);

		void Send ();
	}
	
	public interface IObserver<Type>
	{
		IReceiver<Type> Add ();
		IReceiver<Type> Add (Action<Type> callback);
		
		void Send (Type message);
	}
}
