/*
 * Registers the sync pipeline's components in the container during Initialize, and Perform only
 * advances. Most are singleton type registrations resolved later. The change notifier and the
 * change applier, however, are built here and registered as instances.
 */
using ValreTra.FarmManager.SyncRouter;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Sync.Storage;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Startup
{
    public class RegisterSyncStep : ProcedureStepBase
    {
        public override void Initialize()
        {
            RegisterComponents();
        }

        private void RegisterComponents()
        {
            var container = Container.Current;
            container.Register<ISyncSerializer, SyncSerializer>(Lifestyle.Singleton);
            container.Register<IInboundQueue, InMemoryInboundQueue>(Lifestyle.Singleton);
            container.Register<IOutboundQueue, SQLiteOutboundQueue>(Lifestyle.Singleton);
            container.Register<IAnchorStorage, SQLiteAnchorStorage>(Lifestyle.Singleton);
            container.Register<ISubscriptionStore, SQLiteSubscriptionStore>(Lifestyle.Singleton);
            container.Register<IChangeApplierFailResolver, MigrateSchemaFailResolver>(Lifestyle.Singleton);
            container.Register<IChangeHandler, ChangeHandler>(Lifestyle.Singleton);
            container.Register<TransactionSqlBuilder>(Lifestyle.Singleton);
            container.Register<SQLiteChangeApplier>(Lifestyle.Singleton);

            // One ChangeNotifier object is registered under both IChangeObserver and
            // IChangeNotifier. Subscribers such as LoadPermissionsStep's observer therefore hear
            // the notifications raised through the notifier.
            var changeNotifier = new ChangeNotifier();
            container.RegisterInstance<IChangeObserver>(changeNotifier);
            container.RegisterInstance<IChangeNotifier>(changeNotifier);
            // Resolving SQLiteChangeApplier here builds it immediately, so anything it depends on
            // must be registered before this line. The wrapper pairs it with the notifier instance
            // registered just above.
            container.RegisterInstance<Sync.Storage.IChangeApplier>(new NotifyingChangeApplier(container.Resolve<SQLiteChangeApplier>(), container.Resolve<IChangeNotifier>()));

            container.Register<IEntityObserver, EntityObserver>(Lifestyle.Singleton);
            container.Register<ClientRouter, ClientRouter>(Lifestyle.Singleton);
            container.Register<ISyncSchemaProvider, SyncEndpoint>(Lifestyle.Singleton);
            container.Register<ISyncEndpoint, SyncEndpoint>(Lifestyle.Singleton);
            container.Register<IChangeTracker, ChangeTracker>(Lifestyle.Singleton);
            container.Register<ISyncClient, SyncClient>(Lifestyle.Singleton);
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            procedure.Next();
        }
    }
}
