/*
 * Caches values by key through weak references, so the cache alone does not keep a value alive;
 * Instance lazily creates one shared cache per pair of type arguments.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Bravonex.Helper
{
public class FlyWeight<Tkey,TValue> where TValue : class
{
	private Dictionary<Tkey, WeakReference> map;
	
	private FlyWeight()
	{
		this.map = new Dictionary<Tkey, WeakReference>();
	}
	
	public void Add(Tkey key , TValue value)
	{
		// Going through Find purges a key whose value was collected, so that key can be added
		// again; only a live entry throws.
		if (Find(key) != null)
		{
			throw new System.Exception("Already exists flyweight instance:" + key);
		}
		
		this.map.Add(key, new WeakReference(value));
	}
	
	public TValue Find(Tkey key)
	{
		WeakReference x = null;
		if (this.map.TryGetValue(key, out x))
		{
			if (x.IsAlive)
				return x.Target as TValue;
			else
				this.map.Remove(key);
		}
		
		return null;
	}
	
	private static FlyWeight<Tkey,TValue> _instance = null;
	public static FlyWeight<Tkey,TValue> Instance {
		get {
			if (FlyWeight<Tkey, TValue>._instance == null)
				FlyWeight<Tkey, TValue>._instance = new FlyWeight<Tkey,TValue>();
			
			return FlyWeight<Tkey, TValue>._instance;
		}
	}
}

} // / namespace Bravonex.Helper
