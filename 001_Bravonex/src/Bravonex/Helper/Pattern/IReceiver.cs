/*
 * Declares plain and typed receivers that have a settable callback and can be removed.
 */
using System;

namespace Bravonex.Helper.Pattern
{
	public interface IReceiver
	{
		Action Callback { get; set; }
		void Remove ();
	}
	
	public interface IReceiver<Type>
	{
		Action<Type> Callback { get; set; }
		void Remove ();
	}
}
