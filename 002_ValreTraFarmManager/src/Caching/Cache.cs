/*
 * Every lookup runs under one lock. A hit counts only if the stored object is a T. Otherwise the
 * loader runs inside the lock, and its result, even null, overwrites the entry.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Caching
{
	/// <summary>
	/// In-memory cache shared by the request handlers.
	/// </summary>
	public class Cache : ICache
	{
		private readonly Dictionary<string, object> items = new Dictionary<string, object>();

		public void Remove(string key)
		{
			lock (items)
				items.Remove(key);
		}

		public T Get<T>(string key, Func<T> cacheMissLoader) where T : class
		{
			lock (items)
			{
				if (items.TryGetValue(key, out var item) && item is T value)
					return value;
				value = cacheMissLoader();
				items[key] = value;
				return value;
			}
		}
	}
}
