/*
 * Stores outgoing Transactions, loads them by subscription and Anchor, and purges them by
 * subscription and Anchor.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Sync.Storage
{
    public interface IOutboundQueue
    {
        /// <summary>
        /// The filter takes a Transaction and a bool and returns an IncludeTransaction level;
        /// maxDataLimit defaults to -1.
        /// </summary>
        List<Transaction> LoadTransactions(Subscription subscription, Anchor anchor, Func<Transaction, bool, IncludeTransaction> shouldIncludeTransaction, int maxDataLimit = -1);
        int SaveTransaction(Transaction transaction);
        void SaveTransaction(Guid subid, Guid farmid, Transaction transaction);
        void PurgeTransactions(Subscription subscription, Anchor anchor);
    }
}
