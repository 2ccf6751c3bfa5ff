/*
 * Looks up the Subscription for a farm Guid.
 */
using System;

namespace ValreTra.FarmManager.Sync
{
    public interface ISubscriptionStore
    {
        Subscription Get(Guid farmGuid);
    }
}
