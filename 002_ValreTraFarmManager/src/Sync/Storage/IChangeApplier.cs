/*
 * Applies one Transaction for a given subscription Guid and farm Guid.
 */
using System;

namespace ValreTra.FarmManager.Sync.Storage
{
    public interface IChangeApplier
    {
        void Apply(Guid subscriptionGuid, Guid farmGuid, Transaction transaction);
    }
}
