/*
 * Saves a packaging-product link with its factor and queues the change. An empty Guid means a new
 * row: a Guid is generated, the row is inserted and the change is marked Insert. Any other Guid
 * updates the existing row. The Change then lists all four link columns and goes to the tracker.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Infrastructure.Data.Sql;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Packaging.Service
{
    /// <summary>
    /// Saves a link between packaging and a product
    /// </summary>
    public class SavePackagingLinkRequest : Request
    {
        public PackagingProductLinkData Link
        {
            get;
            private set;
        }

        public SavePackagingLinkRequest(PackagingProductLinkData link)
        {
            Link = link;
        }

        /// <summary>
        /// Fixed at Up for every link save, whatever the link holds.
        /// </summary>
        public override SyncDirection? SyncDirection
        {
            get
            {
                return Sync.SyncDirection.Up;
            }
        }
    }

    /// <summary>
    /// Response to a save packaging link request
    /// </summary>
    public class SavePackagingLinkResponse : Response
    {
    }

    /// <summary>
    /// Handle a SavePackagingLinkRequest
    /// </summary>
    public class SavePackagingLinkRequestHandler : DatabaseRequestHandler<SavePackagingLinkRequest, SavePackagingLinkResponse>
    {
        private readonly IChangeTracker tracker;

        public SavePackagingLinkRequestHandler(IDatabase database, IChangeTracker tracker)
            : base(database)
        {
            ReadOnly = false;
            this.tracker = tracker;
        }

        public override SavePackagingLinkResponse Handle(SavePackagingLinkRequest request)
        {
            var link = request.Link;

            var change = new Change();

            if (link.Guid == Guid.Empty)
            {
                // Generated before Insert, so the row and the PDL_GUID entry in the change share
                // one key.
                link.Guid = Guid.NewGuid();
                Database.Insert(link);
                change.ChangeType = ChangeType.Insert;
            }
            else
            {
                Database.Update(link);
                change.ChangeType = ChangeType.Update;

            }

            change.TableName = "PackagingProductLink";
            change.Priority = ChangePriority.Normal;

            // The change is built after the write, so an insert records the newly generated Guid.
            change.Changes.Add("PDL_GUID", link.Guid);
            change.Changes.Add("PDL_PAK_GUID", link.PackagingGuid);
            change.Changes.Add("PDL_PRD_GUID", link.ProductGuid);
            change.Changes.Add("PDL_FACTOR", link.Factor);
            // Reached only if the database call did not throw, so a failed write queues no change.
            tracker.Track(change);

            return new SavePackagingLinkResponse();
        }
    }
}
