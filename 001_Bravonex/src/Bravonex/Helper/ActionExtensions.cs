/*
 * Null-tolerant delegate helpers: the Call overloads invoke an Action of up to three arguments
 * only when it is non-null, and the Concat overloads append one delegate to another in place.
 */
using System;

namespace Bravonex.Helper
{
public static class ActionExtensions
{
	/// <summary>
	/// A null action is skipped, so optional callbacks need no check where they are fired.
	/// </summary>
	public static void Call(this Action action)
	{
		if (action != null)
			action();
	}
	
	public static void Call<T>(this Action<T> action, T arg)
	{
		if (action != null)
			action(arg);
	}
	
	public static void Call<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
	{
		if (action != null)
			action(arg1, arg2);
	}
	
	public static void Call<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
	{
		if (action != null)
			action(arg1, arg2, arg3);
	}
	
	
	/// <summary>
	/// Takes action by ref because += creates a new delegate; a null other changes nothing, but a
	/// null action throws instead of being replaced.
	/// </summary>
	public static void Concat(ref Action action, Action other)
	{
		if (action != null)
		{
			if (other != null)
				action += other;
		}
		else
		{
			throw new Exception("The Action have concatinated to null Action");
		}
	}
	
	public static void Concat<T>(ref Action<T> action, Action<T> other)
	{
		if (action != null)
		{
			if (other != null)
				action += other;
		}
		else
		{
			throw new Exception("The Action have concatinated to null Action");
		}
	}
	
	public static void Concat<T1, T2>(ref Action<T1, T2> action, Action<T1, T2> other)
	{
		if (action != null)
		{
			if (other != null)
				action += other;
		}
		else
		{
			throw new Exception("The Action have concatinated to null Action");
		}
	}
	
	public static void Concat<T1, T2, T3>(ref Action<T1, T2, T3> action, Action<T1, T2, T3> other)
	{
		if (action != null)
		{
			if (other != null)
				action += other;
		}
		else
		{
			throw new Exception("The Action have concatinated to null Action");
		}
	}
}

} // / namespace Bravonex.Helper
