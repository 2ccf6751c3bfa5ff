/*
 * Applies each inbound transaction with the applier registered for its txnType, then removes the
 * cache entry named after the table. On failure, the IChangeApplierFailResolver chooses to throw,
 * retry once, or ignore. All three transaction types map to the same applier, so the dictionary
 * only serves to reject unknown types.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Caching;

namespace ValreTra.FarmManager.Sync.Storage
{
    public class ChangeHandler : IChangeHandler
    {
        private readonly IChangeApplierFailResolver resolver;
        private readonly ICache cache;

        public ChangeHandler(IChangeApplier changeApplier, IChangeApplierFailResolver resolver, ICache cache)
        {
            if (changeApplier == null)
                throw new ArgumentNullException(nameof(changeApplier));
            if (resolver == null)
                throw new ArgumentNullException(nameof(resolver));
            if (cache == null)
                throw new ArgumentNullException(nameof(cache));

            this.resolver = resolver;
            this.cache = cache;
            applier[TransactionType.Delete] = changeApplier;
            applier[TransactionType.Insert] = changeApplier;
            applier[TransactionType.Update] = changeApplier;
        }

        /// <summary>
        /// Keyed by the TransactionType strings with the default ordinal comparer, so a lower-case
        /// "insert" finds nothing.
        /// </summary>
        readonly Dictionary<string, IChangeApplier> applier = new Dictionary<string, IChangeApplier>();

        IChangeApplier Get(Transaction t)
        {
            if (t == null) throw new ArgumentNullException(nameof(t));

            IChangeApplier ca;
            // An unknown txnType raises SyncException before any apply is tried.
            if (applier.TryGetValue(t.txnType, out ca))
                return ca;

            throw new SyncException("Unable to get ChangeApplier for TransactionType: " + t.txnType);
        }

        public void Handle(Guid subscriptionGuid, Guid farmGuid, Transaction transaction)
        {
            var ca = this.Get(transaction);

            try
            {
                ca.Apply(subscriptionGuid, farmGuid, transaction);

                // The table's cache entry is cleared only after a successful apply. An ignore
                // leaves it stale.
                cache.Remove(transaction.table);
            }
            catch (Exception ex)
            {
                // The resolver may change the transaction before answering Retry, as
                // ChangeTransactionFailResolver does when it removes fields.
                switch (resolver.Resolve(ex, subscriptionGuid, farmGuid, transaction))
                {
                    case ResolutionResult.Throw:
                        throw;
                    case ResolutionResult.Retry:
                        // The retry runs once and outside the try, so a second failure goes to the
                        // caller without another resolve.
                        ca.Apply(subscriptionGuid, farmGuid, transaction);
                        cache.Remove(transaction.table);
                        break;
                    case ResolutionResult.Ignore:
                        break;
                    default:
                        // Reached only by a ResolutionResult value that has no case here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
