using System;
using System.Collections.Generic;
using LanmeTia;
using UnityEngine;
using LanmeTia.IO;
using System.Linq;

namespace LanmeTia.Caching
{
	/// <summary>
	/// Cache evicts least recently used entries until total size is within CacheLimit or only the
	/// most recent entry is left; cacheLimit starts at 0.
	/// </summary>
	public class LruCache<TKey, T> : ICache<TKey, T>
	{
		Dictionary<TKey, Container> cachedData = new Dictionary<TKey, Container>();
		/// <summary>
		/// Loads the data corresponding to the key
		/// </summary>
		Func<TKey, T> Load;

		/// <summary>
		/// Invoked when the data is not cached and releases the data to prevent leak.
		/// </summary>
		Action<T> Release;
		Func<T, ulong> GetSize;

		uint counter = 0;
		ulong totalSize = 0;
		ulong cacheLimit;

		class Container
		{
			public T data;
			public uint lastAccess;
			public ulong size;
		}

		public LruCache(Func<TKey, T> load, Action<T> release, Func<T, ulong> getSize)
		{
			Load = load;
			Release = release;
			GetSize = getSize;
		}

		public T Get(TKey key)
		{
			if (cachedData.ContainsKey(key))
			{
				var d = cachedData[key];
				// Each access gets a larger counter value, so lower lastAccess means older.
				d.lastAccess = counter++;
				return d.data;
			}
			else
			{
				T data = Load(key);
				
				var d = new Container();
				d.lastAccess = counter++;
				d.size = GetSize(data);
				d.data = data;
				CacheReplace(key, d);
				
				return data;
			}
		}
		void CacheReplace(TKey key, Container c)
		{
			cachedData[key] = c;
			totalSize += c.size;
			if (totalSize > cacheLimit)
				Trim();
		}
		void Trim()
		{
			while (totalSize > cacheLimit && cachedData.Count > 1)
			{
				uint minAccess = cachedData.Min(p => p.Value.lastAccess);
				// Counters are shifted down by the oldest stamp, so the oldest becomes 0 and is
				// released; e.g. stamps 5,7,9 become 0,2,4 and the first entry goes.
				counter -= minAccess;
				List<TKey> releaseKeys = new List<TKey>();
				foreach(var p in cachedData)
				{
					if((p.Value.lastAccess -= minAccess) == 0)
					{
						Release(p.Value.data);
						releaseKeys.Add(p.Key);
						totalSize -= p.Value.size;
					}
				}
				foreach(var key in releaseKeys)
					cachedData.Remove(key);
			}
		}

		public ulong CacheLimit
		{
			get { return cacheLimit; }
			set {
				cacheLimit = value;
				if (totalSize > cacheLimit) Trim();
			}
		}
		/// <summary>
		/// Releases every entry and resets counters and size to zero.
		/// </summary>
		public void Clear()
		{
			foreach(var p in cachedData)
				Release(p.Value.data);
			cachedData.Clear();
			counter = 0;
			totalSize = 0;
		}
	}
}
