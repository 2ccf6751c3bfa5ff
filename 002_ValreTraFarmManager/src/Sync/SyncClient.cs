/*
 * Runs one sync pass for the farm in FarmGuid, uploading first and then downloading, through
 * ClientRouter and ISyncEndpoint. An interlocked flag lets only one pass run at a time, and a
 * second caller gets false at once. Upload sends outbound batches of up to 20 and, after the
 * endpoint accepts each one, saves the server anchor and purges the sent transactions together in
 * one database transaction. Download keeps asking the endpoint for changes after the client
 * anchor, queuing and applying them until the endpoint reports the end.
 */
using System;
using System.Threading;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Sync
{
    public class SyncClient : ISyncClient
    {
        #region Constructor
        public SyncClient(ClientRouter router, ISyncEndpoint endpoint, ISubscriptionStore subscriptionStore, IDatabase database)
        {
            if (router == null) throw new ArgumentNullException(nameof(router));
            if (endpoint == null) throw new ArgumentNullException(nameof(endpoint));
            if (subscriptionStore == null) throw new ArgumentNullException(nameof(subscriptionStore));

            this.router = router;
            this.endpoint = endpoint;
            this.subscriptionStore = subscriptionStore;
            this.database = database;
        }
        #endregion

        #region Fields
        private readonly ISyncEndpoint endpoint;
        private readonly ISubscriptionStore subscriptionStore;
        private readonly ClientRouter router;

        private readonly IDatabase database;
        /// <summary>
        /// Set to 1 while a sync runs and 0 otherwise; it changes only through Interlocked.
        /// </summary>
        private int syncing;
        #endregion

        #region Properties
        SyncingStatus currentState;

        public Guid FarmGuid { get; set; }

        public SyncingStatus CurrentState { get { return currentState; } }
        #endregion

        #region Methods

        public bool Sync(Action<SyncDirection?> progress, SyncDirection direction)
        {
            // The swap from 0 to 1 is atomic, so two threads cannot both start; the finally block
            // resets it even on failure.
            if (Interlocked.CompareExchange(ref syncing, 1, 0) == 1) return false;

            try
            {
                currentState = SyncingStatus.Syncing;

                // The first progress call carries null, before any direction; SyncRequestHandler
                // does its start work on that first call.
                progress?.Invoke(null);

                var subscription = subscriptionStore.Get(FarmGuid);

                // Both runs Upload and then Download, Up skips Download, and Down skips Upload.
                if (direction != SyncDirection.Down)
                    Upload(subscription, progress);

                if (direction != SyncDirection.Up)
                    Download(subscription, progress);

                currentState = SyncingStatus.Complete;

                return true;
            }
            catch
            {
                currentState = SyncingStatus.Failed;
                throw;
            }
            finally
            {
                Interlocked.Exchange(ref syncing, 0);
            }
        }

        void Download(Subscription subscription, Action<SyncDirection?> progress)
        {
            var eof = false;

            progress?.Invoke(SyncDirection.Down);

            do
            {
                // The anchor is read again each round because StoreIncomingChanges may have saved
                // an advanced one.
                var anchor = router.GetClientAnchor();
                var list = endpoint.Out(subscription, anchor, out eof);
                router.StoreIncomingChanges(subscription, anchor, list);
                router.ApplyInboundChanges();

            } while (!eof);
        }

        private void Upload(Subscription subscription, Action<SyncDirection?> progress)
        {
            var eof = false;
            progress?.Invoke(SyncDirection.Up);

            do
            {
                var uploadMessage = router.GetOutboundChanges(subscription, 20);

                // An empty batch ends the upload at once.
                if (uploadMessage.Transactions == null || uploadMessage.Transactions.Count == 0)
                    return;

                endpoint.In(subscription, uploadMessage.Transactions);

                // The anchor save and the purge share one transaction so they happen together; if
                // endpoint.In throws, neither happens and the same batch is chosen again next
                // time.
                database.RunInTransaction(() =>
                {
                    router.SaveServerAnchor(uploadMessage.Anchor);
                    router.PurgeOutgoingChanges(subscription, uploadMessage.Anchor);
                });

                eof = uploadMessage.Eof;

            } while (!eof);
        }

        public void SaveChange(Transaction transaction)
        {
            this.router.StoreOutgoingChange(transaction);
        }
        #endregion
    }
}
