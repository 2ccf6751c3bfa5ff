/*
 * Subscribes callbacks by table list, by table, or by table and id; Unsubscribe takes the returned
 * Guid.
 */
using System;

namespace ValreTra.FarmManager.Sync
{
    public interface IChangeObserver
    {
        void Unsubscribe(Guid subscription);
        Guid Subscribe(Action callback, params string[] tablenames);
        Guid Subscribe(string tableName, Action callback);
        Guid Subscribe(string tableName, string id, Action callback);
    }
}
