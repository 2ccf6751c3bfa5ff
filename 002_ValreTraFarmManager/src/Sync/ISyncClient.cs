/*
 * A client bound to FarmGuid that syncs in a SyncDirection, reports progress as a nullable
 * SyncDirection, and saves Transactions.
 */
using System;

namespace ValreTra.FarmManager.Sync
{
    public interface ISyncClient
    {
        Guid FarmGuid { get; set; }
        bool Sync(Action<SyncDirection?> progress, SyncDirection direction);
        void SaveChange(Transaction transaction);
        SyncingStatus CurrentState { get; }      
    }
}
