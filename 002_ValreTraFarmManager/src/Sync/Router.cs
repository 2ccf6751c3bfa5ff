/*
 * Moves sync transactions between queues. GetOutboundChanges reads the outbound queue from an
 * anchor and builds a limited batch together with the advanced anchor. StoreIncomingChanges pushes
 * received transactions onto the inbound queue, and ApplyInboundChanges pops them and applies them
 * through IChangeHandler one at a time. Failures are logged and rethrown; for apply failures, Fail
 * counts attempts per inbound entry and quarantines the entry once the count passes 2. Fail,
 * Quarantine and InboundChangeApplied are virtual hooks that subclasses such as ClientRouter can
 * override.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Sync.Storage;

namespace ValreTra.FarmManager.Sync
{
    public class Router
    {
        #region Constructor
        public Router(IOutboundQueue outboundQueue, IInboundQueue inboundQueue, IChangeHandler changeHandlerFactory)
        {
            OutboundQueue = outboundQueue;
            InboundQueue = inboundQueue;
            ChangeHandler = changeHandlerFactory;
        }
        #endregion

        #region Properties
        protected IOutboundQueue OutboundQueue { get; private set; }

        protected IChangeHandler ChangeHandler { get; private set; }

        protected IInboundQueue InboundQueue { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// maxDataLength is handed to the queue unchanged, with -1 as the default.
        /// </summary>
        public OutboundChanges GetOutboundChanges(Subscription subscription, Anchor anchor, int maxTransactionCount, int maxDataLength = -1)
        {
            if (anchor == null) throw new ArgumentNullException(nameof(anchor));

            try
            {
                var newAnchor = anchor.Copy();

                var transactionCount = 0;

                var eof = true;

                // The callback decides for each loaded transaction; the captured counter and eof
                // persist across calls, so they span the whole load.
                var transactions = OutboundQueue.LoadTransactions(subscription, anchor, (t, limitReached) =>
                {
                    // Once maxTransactionCount transactions are included, or the queue reports its
                    // data limit reached, the answer is Full and eof turns false, which tells the
                    // caller another round is needed. With a maximum of 20, the first candidate
                    // after 20 inclusions gets Full.
                    if (transactionCount >= maxTransactionCount || limitReached)
                    {
                        eof = false;
                        return IncludeTransaction.Full;
                    }

                    // Transactions that the incoming anchor does not accept as newer by priority
                    // and obqid are skipped and not counted.
                    if (!anchor.IsGreater(t.priority, t.obqid)) return IncludeTransaction.No;

                    // newAnchor is advanced for each included transaction, so the returned anchor
                    // covers the last one in the batch.
                    newAnchor.SetLastIfGreater(t.priority, t.obqid);
                    transactionCount++;
                    return IncludeTransaction.Yes;

                }, maxDataLength);

                return new OutboundChanges
                {
                    Anchor = newAnchor,
                    Transactions = transactions,
                    Eof = eof
                };
            }
            catch (Exception ex)
            {
                Logger.LogException("Building outgoing sync router message", ex);
                throw;
            }
        }

        /// <summary>
        /// Each transaction is pushed with the subscription's Id and FarmGuid, and the returned
        /// anchor is advanced by each one's priority and obqid. Nothing is applied here, and a push
        /// failure stops the loop, is logged and is rethrown.
        /// </summary>
        public virtual Anchor StoreIncomingChanges(Subscription subscription, Anchor anchor, List<Transaction> transactions)
        {
            if (subscription == null) throw new ArgumentNullException(nameof(subscription));
            if (anchor == null) throw new ArgumentNullException(nameof(anchor));
            if (transactions == null) throw new ArgumentNullException(nameof(transactions));

            try
            {
                var newAnchor = anchor.Copy();

                foreach (var t in transactions)
                {
                    InboundQueue.Push(subscription.Id, subscription.FarmGuid, t);
                    newAnchor.SetLastIfGreater(t.priority, t.obqid);
                }

                return newAnchor;
            }
            catch (Exception ex)
            {
                Logger.LogException("Handling incoming sync router message", ex);
                throw;
            }
        }

        public void ApplyInboundChanges()
        {
            ApplyInboundChanges(null);
        }
        /// <summary>
        /// Keeps popping until Pop returns false or cancelled returns true; cancellation is checked
        /// only between pops, so an entry in progress finishes first.
        /// </summary>
        public virtual void ApplyInboundChanges(Func<bool> cancelled)
        {
            // These hold the entry being applied so the catch block can pass it to Fail; the base
            // Fail returns at once while transaction is still null.
            Guid subscriptionId = Guid.Empty;
            Guid farmGuid = Guid.Empty;
            int inboundQueueId = -1;
            Transaction transaction = null;
            try
            {
                while (InboundQueue.Pop((subid, fid, ibqid, t) =>
                {
                    subscriptionId = subid;
                    farmGuid = fid;
                    inboundQueueId = ibqid;
                    transaction = t;
                    ChangeHandler.Handle(subid, fid, t);
                    // Runs only after Handle returns, so the hook sees only applied changes.
                    InboundChangeApplied(subid, fid, t);
                }))
                {
                    if (cancelled != null && cancelled()) break;
                }
            }
            catch (Exception ex)
            {
                // Fail runs before the log and the rethrow; an override may throw instead, as
                // Quarantine does, and that exception then leaves in place of the original.
                Fail(subscriptionId, farmGuid, inboundQueueId, transaction, ex);

                Logger.LogException("ApplyInboundChanges", ex);
                throw;
            }
        }

        protected virtual void Fail(Guid subid, Guid fid, int ibqid, Transaction transaction, Exception ex)
        {
            if (transaction == null)
                return;

            // InboundQueue.Fail returns a count for this entry, and any result above 2 quarantines
            // it, which matches the "3 times" in the message.
            if (InboundQueue.Fail(ibqid) > 2)
            {
                Quarantine(subid, fid, ibqid, transaction, ex);
            }
        }

        protected virtual void Quarantine(Guid subid, Guid fid, int ibqid, Transaction transaction, Exception ex)
        {
            // Only the first field name and value go into the message, each null when missing, and
            // the original exception is kept as the inner one.
            throw new SyncQuarantineException($"A transaction on the inbound queue failed to apply 3 times and has been quarantined. [subid: {subid}, fid: {fid}, ibqid: {ibqid}, txntype: {transaction.txnType}, table: {transaction.table}, fn: {(transaction.fn == null || transaction.fn.Count < 1 ? null : transaction.fn[0])}, fv: {(transaction.fv == null || transaction.fv.Count < 1 ? null : transaction.fv[0])}]", ex);
        }

        protected virtual void InboundChangeApplied(Guid subid, Guid farmid, Transaction transaction)
        {
            
        }
        #endregion
    }
}
