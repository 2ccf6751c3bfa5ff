/*
 * Runs a root request's handling inside a database transaction and, when the request carries a
 * sync direction, then starts an asynchronous sync request in that direction. Non-root requests go
 * straight to the base handler and open no transaction of their own.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Infrastructure
{
    public abstract class DatabaseRequestHandler<TRequest, TResponse> : RequestHandler<TRequest, TResponse>
        where TRequest : Request
        where TResponse : Response
    {
        protected bool ReadOnly { get; set; }

        protected DatabaseRequestHandler(IDatabase database)
        {
            Database = database ?? throw new ArgumentNullException(nameof(database));
        }

        protected IDatabase Database { get; }

        public override Response Handle(Request request, bool isRoot)
        {
            if (!isRoot)
                return base.Handle(request, isRoot);

            Response response = null;

            // The lambda captures the base handler's result into the local response so it can be
            // returned after RunInTransaction completes.
            Database.RunInTransaction(() => response = base.Handle(request, isRoot));

            // The sync runs only after RunInTransaction has returned.
            if (request.SyncDirection.HasValue)
                ExecuteAsync<SyncRequest, SyncResponse>(new SyncRequest(request.SyncDirection.Value));

            return response;
        }
    }
}
