/*
 * Extends Router for the client side of sync by tying queue work to anchors kept in
 * IAnchorStorage. Uploads read the stored server anchor to choose which outbound transactions to
 * send, and SaveServerAnchor records the new one. Downloads read the client anchor, and
 * StoreIncomingChanges saves the advanced one once changes are queued. When applying an inbound
 * change fails, the failure is written as an insert into a SyncClientException table on the
 * outbound queue, so it is sent to the server with a later upload.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync.Storage;

namespace ValreTra.FarmManager.Sync
{
    public class ClientRouter : Router
    {
        #region Fields
        /// <summary>
        /// Used only by Fail, to wrap the exception record write in a database transaction.
        /// </summary>
        private IDatabase database;
        #endregion

        #region Constructor
        public ClientRouter(IAnchorStorage anchorStorage, IOutboundQueue outboundQueue, IInboundQueue inboundQueue, IChangeHandler changeHandler, IDatabase database)
            : base(outboundQueue, inboundQueue, changeHandler)
        {
            AnchorStorage = anchorStorage;
            this.database = database;
        }
        #endregion

        #region Properties
        protected IAnchorStorage AnchorStorage { get; private set; }
        #endregion

        #region Methods
        public virtual OutboundChanges GetOutboundChanges(Subscription subscription, int maxTransactionCount)
        {
            // The server part of the stored anchor is the starting point, so only transactions
            // that anchor accepts as newer are included.
            var anchor = this.AnchorStorage.Load().Server;

            return this.GetOutboundChanges(subscription, anchor, maxTransactionCount);
        }

        public override Anchor StoreIncomingChanges(Subscription subscription, Anchor anchor, List<Transaction> transactions)
        {
            var newAnchor = base.StoreIncomingChanges(subscription, anchor, transactions);

            // With a non-persistent inbound queue the stored client anchor stays as it was, so the
            // next GetClientAnchor returns the earlier point again.
            if (this.InboundQueue.IsPersistent)
            {
                this.AnchorStorage.SaveClientAnchor(newAnchor);
            }

            return newAnchor;
        }

        public Anchor GetClientAnchor()
        {
            return this.AnchorStorage.Load().Client;
        }

        public void SaveServerAnchor(Anchor serverAnchor)
        {
            this.AnchorStorage.SaveServerAnchor(serverAnchor);
        }

        public void StoreOutgoingChange(Transaction transaction)
        {
            OutboundQueue.SaveTransaction(transaction);
        }

        /// <summary>
        /// Replaces Router.Fail, so the inbound failure count and quarantine are not used here; the
        /// failure is queued for upload instead.
        /// </summary>
        protected override void Fail(Guid subid, Guid farmid, int ibqid, Transaction transaction, Exception ex)
        {
            if (transaction == null) throw new ArgumentNullException(nameof(transaction));
            if (ex == null) throw new ArgumentNullException(nameof(ex));

            database.RunInTransaction(() =>
            {
                StoreOutgoingChange(CreateClientExceptionTransaction(subid, farmid, transaction, ex));
            });            
        }

        /// <summary>
        /// fn and fv are parallel lists of eight items, matched by index. Priority 1 lies within
        /// the 1-3 range TransactionValidator accepts, and the time is local time in the round-trip
        /// "o" format.
        /// </summary>
        private Transaction CreateClientExceptionTransaction(Guid subid, Guid farmid, Transaction transaction, Exception ex)
        {
            return new Transaction
            {
                table = "SyncClientException",
                priority = 1,
                txnType = TransactionType.Insert,
                fn = new List<string> { "EXC_OBQ_ID", "EXC_TXN_GUID", "EXC_SUB_ID", "EXC_FRM_GUID", "EXC_TIME", "EXC_TYPE_NAME", "EXC_MESSAGE", "EXC_STACK_TRACE" },
                fv = new List<string> { transaction.obqid.ToString(), transaction.txnguid, subid.ToString(), farmid.ToString(), DateTime.Now.ToString("o"), ex.GetType().ToString(), ex.Message, ex.StackTrace }
            };
        }

        public void PurgeOutgoingChanges(Subscription subscription, Anchor anchor)
        {
            OutboundQueue.PurgeTransactions(subscription, anchor);
        }
        #endregion
    }
}
