/*
 * Keeps farm data synchronized in both directions by dispatching a sync when the step is
 * performed, when the connection monitor reports connectivity, and when the timer fires. Outcomes
 * arrive as aggregator events rather than through the dispatcher callback. A start event stops the
 * timer, an end event resets the error count and reschedules, and an error event retries or backs
 * off. Initialize must run before Perform, because the sync path uses the services it resolves.
 */
using System;
using System.Diagnostics;
using System.Threading;
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Net;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Startup
{
    internal class PushStep : ProcedureStepBase
    {
        private IEventAggregator aggregator;
        private IRequestDispatcher dispatcher;
        private IUserService userService;
        private IMobileServer configService;
        private ClientRouter router;
        private ISubscriptionStore subscriptionStore;
        ConnectionMonitor monitor;
        private readonly Timer timer;
        /// <summary>
        /// Consecutive sync errors since the last SyncEnd; it is also reset after the sixth error
        /// triggers the back-off.
        /// </summary>
        private int syncFailedAttempts;

        public PushStep()
        {
            // Created without a due time, so it stays idle until a sync event handler calls
            // Change.
            timer = new Timer(c => Sync());
        }

        public override void Initialize()
        {
            dispatcher = Container.Current.Resolve<IRequestDispatcher>();
            userService = Container.Current.Resolve<IUserService>();
            configService = Container.Current.Resolve<IMobileServer>();

            var syncClient = Container.Current.Resolve<ISyncClient>();
            // The sync client is bound to the logged-in user's farm before any sync is dispatched.
            syncClient.FarmGuid = userService.User.FarmGuid;
            router = Container.Current.Resolve<ClientRouter>();
            subscriptionStore = Container.Current.Resolve<ISubscriptionStore>();

            monitor = new ConnectionMonitor(configService.ServerName.Url);
            monitor.ConnectedChange += this.ConnectionChanged;
            monitor.Start();

            aggregator = Container.Current.Resolve<IEventAggregator>();
            aggregator.Subscribe<SyncEnd>(HandleSyncEnd);
            aggregator.Subscribe<SyncError>(HandleSyncError, ThreadOption.BackgroundThread);
            aggregator.Subscribe<SyncStart>(HandleSyncStart);
        }

        private void ConnectionChanged(object sender, NetworkConnectedEventArgs args)
        {
            if (args.IsConnected)
                Sync();
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            Sync();
            // The procedure advances right after dispatching, and sync results are handled only
            // through the aggregator subscriptions.
            procedure.Next();
        }

        private void HandleSyncEnd(SyncEnd e)
        {
            syncFailedAttempts = 0;
            timer.Change(TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(15));
        }

        private bool HasChanges()
        {
            // Local changes count as pending when the router returns any outbound transaction for
            // the user's farm subscription.
            return router.GetOutboundChanges(subscriptionStore.Get(userService.User.FarmGuid), 1).Transactions.Count > 0;
        }

        private void HandleSyncError(SyncError e)
        {
            var hasChanges = HasChanges();
            syncFailedAttempts++;
            // With pending changes, errors one to five retry immediately; otherwise each waits 9
            // minutes. The sixth error logs and backs off to 5 minutes with changes, or 10 then
            // every 15 without.
            if (syncFailedAttempts > 5)
            {
                LogManager.Log<PushStep>(e.Exception);
                syncFailedAttempts = 0;
                timer.Change(TimeSpan.FromMinutes(hasChanges ? 5 : 10), TimeSpan.FromMinutes(hasChanges ? 5 : 15)); //fallback to timer after asking more than 5 times
                Debug.WriteLine("Sync Error - fallabck to timer");
            }
            else
            {
                if (hasChanges)
                {
                    Debug.WriteLine("Sync Error - request sync");
                    Sync();
                }
                else
                {
                    Debug.WriteLine("Sync Error - request listen");
                    timer.Change(TimeSpan.FromMinutes(9), TimeSpan.FromMinutes(15));
                }
            }
        }

        private void HandleSyncStart(SyncStart obj)
        {
            // Passing -1 disables the timer so it cannot start another sync while this one runs.
            timer.Change(-1, -1);
            Debug.WriteLine("Sync Start");
        }

        private void Sync()
        {
            dispatcher.Execute<SyncRequest, SyncResponse>(new SyncRequest(SyncDirection.Both), HandleSyncResponse);
        }

        private void HandleSyncResponse(SyncRequest request, SyncResponse response, Exception exception)
        {
        }
    }
}
