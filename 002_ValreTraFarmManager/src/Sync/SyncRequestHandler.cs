/*
 * Handles a SyncRequest by running ISyncClient.Sync and publishing SyncStart, SyncProgress, and
 * then SyncEnd or SyncError through the event aggregator. The start work happens in the progress
 * callback on its first call, so a sync turned away as already running publishes no events and
 * returns SyncRan false. Every outcome ends with notifier.Publish in finally, after the notifier
 * was reset at the start.
 */
using System;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Core.Security;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Net;

namespace ValreTra.FarmManager.Sync
{
    public class SyncRequestHandler : RequestHandler<SyncRequest, SyncResponse>
    {
        #region Fields
        private readonly ISyncClient syncClient;
        private readonly IEventAggregator aggregator;
        private readonly IChangeNotifier notifier;
        private readonly IAuthenticationService authService;
        #endregion

        #region Constructor
        public SyncRequestHandler(ISyncClient syncClient, IEventAggregator aggregator, IChangeNotifier notifier, IAuthenticationService authService)
        {
            if (syncClient == null) throw new ArgumentNullException(nameof(syncClient));
            if (aggregator == null) throw new ArgumentNullException(nameof(aggregator));
            if (notifier == null) throw new ArgumentNullException(nameof(notifier));
            if (authService == null) throw new ArgumentNullException(nameof(authService));

            this.syncClient = syncClient;
            this.aggregator = aggregator;
            this.notifier = notifier;
            this.authService = authService;
        }
        #endregion

        #region Operations
        public override SyncResponse Handle(SyncRequest request)
        {
            var commenceTime = DateTime.Now;
            var endTime = commenceTime;
            var started = false;

            try
            {
                var direction = request.Direction;

                var successfulSync = syncClient.Sync(sd =>
                {
                    // The first callback resets the notifier, announces the start and checks
                    // credentials; a failed check throws out of Sync and lands in the catch below
                    // as a SyncError.
                    if (!started)
                    {
                        started = true;
                        notifier.Reset();
                        aggregator.Publish(new SyncStart());
                        VerifyCredentials();
                    }

                    aggregator.Publish(new SyncProgress(sd));
                }, direction);

                if (!successfulSync)
                    return new SyncResponse { SyncRan = false };

                endTime = DateTime.Now;
                aggregator.Publish(new SyncEnd(endTime.Subtract(commenceTime), endTime, request.Direction));
            }
            catch (Exception ex)
            {
                // Any failure, including a credential one, becomes a SyncError event and a
                // response with SyncRan false instead of an exception for the caller.
                aggregator.Publish(this.GetSyncError(ex));

                return new SyncResponse { SyncRan = false };
            }
            finally
            {
                notifier.Publish();
            }

            return new SyncResponse();
        }

        private void VerifyCredentials()
        {
            var auth = authService.Reauthenticate();

            // NotAvailable becomes a NetworkException with NotReachable so SyncMessage shows the
            // not-connected text; any status other than Authorised throws AuthenticationException.
            if (auth.Status == AuthenticationStatus.NotAvailable)
                throw new NetworkException(NetworkStatus.NotReachable);

            if (auth.Status != AuthenticationStatus.Authorised)
                throw new AuthenticationException();
        }

        private SyncError GetSyncError(Exception ex)
        {
            // An inner NetworkException, when present, is reported instead of the outer exception
            // so its status reaches SyncMessage.
            var innerException = ex.InnerException as NetworkException;
            if (innerException == null) return new SyncError(ex, DateTime.Now);

            return new SyncError(innerException, DateTime.Now);
        }
        #endregion
    }
}
