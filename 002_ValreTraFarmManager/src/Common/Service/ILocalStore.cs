/*
 * Disposable key-value store opened on a path for reading or writing. OpenWrite can keep existing
 * items, which is off by default.
 */
using System;

namespace ValreTra.FarmManager.Common.Service
{
    public interface ILocalStore : IDisposable
    {
        bool OpenRead(string path);

        string GetValue(string keyName);

        void Close();

        bool OpenWrite(string path, bool persistExistingItems = false);

        void SetValue(string keyName, string value);

        void Delete(string path);
    }
}
