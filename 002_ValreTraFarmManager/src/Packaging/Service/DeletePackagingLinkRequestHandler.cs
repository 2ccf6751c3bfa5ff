/*
 * Handles a link delete request by removing the link row from the database, then recording a
 * Delete change with the change tracker. The change is for the PackagingProductLink table and is
 * keyed by the link's GUID.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Packaging.Service;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Packaging.Service
{
    public class DeletePackagingLinkRequestHandler : DatabaseRequestHandler<DeletePackagingLinkRequest, DeletePackagingLinkResponse>
    {
        private readonly IChangeTracker tracker;

        public DeletePackagingLinkRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            // Set to false because this handler writes to the database by deleting a row.
            ReadOnly = false;
            this.tracker = tracker;
        }

        public override DeletePackagingLinkResponse Handle(DeletePackagingLinkRequest request)
        {
            Database.Delete(request.Link);

            // The change is built only after Database.Delete returns, so a delete that throws
            // records no change.
            var change = new Change();
            change.ChangeType = ChangeType.Delete;
            change.Priority = ChangePriority.Normal;
            change.TableName = "PackagingProductLink";
            change.Changes.Add("PDL_GUID", request.Link.Guid);

            tracker.Track(change);

            return new DeletePackagingLinkResponse();
        }
    }
}
