/*
 * Handles one Transaction for a given subscription Guid and farm Guid.
 */
using System;

namespace ValreTra.FarmManager.Sync.Storage
{
    public interface IChangeHandler
    {
        void Handle(Guid subscriptionGuid, Guid farmGuid, Transaction transaction);
    }
}
