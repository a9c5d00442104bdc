/*
 * A minimal publish/subscribe pair: Observer.Add creates a Receiver, stores it under its id as a
 * string and hands it back, and Send runs every registered callback, with the generic types
 * passing one message along. Each Receiver holds its observer so Remove can delete its own entry;
 * Callback may be set or changed after Add, and a null one is skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bravonex.Helper.Pattern
{
	/** Reciever: without t */

public class Receiver : IReceiver
{
	internal Observer observer;
	internal int id;

	public Action Callback { get; set; }

	public void Remove()
	{
		// Removing twice is harmless, since Dictionary.Remove ignores a missing key.
		observer.callbacks.Remove(id.ToString());
	}
}

public class Observer : IObserver
{
	internal Dictionary<string, Receiver> callbacks;
	/// <summary>
	/// Increments on each Add; its value, as a string, is the dictionary key.
	/// </summary>
	private int counter;

	public Observer()
	{
		this.callbacks = new Dictionary<string, Receiver>();
		this.counter = 0;
	}

	public IReceiver Add()
	{
		return Add(null);
	}

	public IReceiver Add(Action callback)
	{
		var receiver = new Receiver {observer = this, id = this.counter++, Callback = callback};
		this.callbacks.Add(receiver.id.ToString(), receiver);
		return receiver;
	}

	public void Send()
	{
		// Loops over a copy of the receivers so a callback may add or remove receivers during Send
		// without invalidating the enumeration.
		foreach (var recv in new List<Receiver>(callbacks.Values))
		{
			recv.Callback.Call();
		}
	}
}

/** Receiver: with Type */

public class Receiver<Type> : IReceiver<Type>
{
	internal Observer<Type> observer;
	internal int id;

	public Action<Type> Callback { get; set; }

	public void Remove()
	{
		observer.callbacks.Remove(id.ToString());
	}
	
	/**
		* because Observer class has a private dummy method,
		* this class must also has a private dummy method
		* otherwise the code stripper confused... 
		*/
	private void DummyMethod ()
	{
		// 
		// dummy code for reference
		// 
		var r = new Dictionary<string, Receiver<Texture>>();
		var v = new Dictionary<string, Receiver<Font>>();
		
		r.Remove("0");
		v.Remove("0");
	}
}

public class Observer<Type> : IObserver<Type>
{
	internal Dictionary<string, Receiver<Type>> callbacks;
	private int counter;

	public Observer()
	{
		this.callbacks = new Dictionary<string, Receiver<Type>>();
		this.counter = 0;
	}

	private void dummyMethod()
	{
		// 
		// dummy code for reference
		// 
		var r = new Dictionary<int, Receiver<Texture>>();
		var v = new Dictionary<int, Receiver<Font>>();
	}

	public IReceiver<Type> Add()
	{
		return Add(null);
	}

	public IReceiver<Type> Add(Action<Type> callback)
	{
		var receiver = new Receiver<Type> {observer = this, id = this.counter++, Callback = callback};
		this.callbacks.Add(receiver.id.ToString(), receiver);
		return receiver;
	}

	public void Send(Type message)
	{
		foreach (var recv in new List<Receiver<Type>>(callbacks.Values))
		{
			recv.Callback.Call(message);
		}
	}
}

} // / namespace Bravonex.Helper.Pattern
