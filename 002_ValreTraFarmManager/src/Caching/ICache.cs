/*
 * String-keyed cache of reference types; Get takes a loader for missing keys.
 */
using System;

namespace ValreTra.FarmManager.Caching
{
    public interface ICache
    {
        void Remove(string key);

        T Get<T>(string key, Func<T> cacheMissLoader) where T : class;
    }
}
