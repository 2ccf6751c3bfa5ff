/*
 * After an exception while applying a Transaction, chooses whether to throw, retry or ignore.
 */
using System;

namespace ValreTra.FarmManager.Sync.Storage
{
    public enum ResolutionResult { Throw, Retry, Ignore }
    public interface IChangeApplierFailResolver
    {

        ResolutionResult Resolve(Exception ex, Guid subscriptionGuid, Guid farmGuid, Transaction t);
    }
}
