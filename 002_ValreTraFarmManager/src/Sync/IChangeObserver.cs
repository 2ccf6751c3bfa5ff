using System;

namespace ValreTra.FarmManager.Sync
{
    /// <summary>
    /// Keep the returned Guid in order to unsubscribe. ChangeNotifier holds callback targets
    /// weakly, so a collected subscriber stops receiving calls without unsubscribing.
    /// </summary>
    public interface IChangeObserver
    {
        /// <summary>
        /// Add a callback that is invoked whenever any change is tracked on the specified tables.
        /// </summary>
        Guid Subscribe(Action callback, params string[] tableNames);

        /// <summary>
        /// Add a callback that is invoked whenever any change is tracked on the specified table.
        /// </summary>
        Guid Subscribe(string tableName, Action callback);

        /// <summary>
        /// Add a callback that is invoked whenever any change is tracked on the specified row.
        /// </summary>
        Guid Subscribe(string tableName, string rowid, Action callback);

        /// <summary>
        /// Remove this object's subscription to subscription.
        /// </summary>
        void Unsubscribe(Guid subscription);
    }
}
