/*
 * Answers Throw for every failure, so ChangeHandler rethrows each apply exception unchanged.
 */
using System;

namespace ValreTra.FarmManager.Sync.Storage
{
    public class RethrowChangeApplierFailResolver : IChangeApplierFailResolver
    {
        public ResolutionResult Resolve(Exception ex, Guid subscriptionGuid, Guid farmGuid, Transaction t)
        {
            return ResolutionResult.Throw;
        }
    }
}
