/*
 * Carries the packaging product link to delete to its handler and marks the request for upward
 * synchronization.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Packaging.Service
{
    public class DeletePackagingLinkRequest : Request
    {
        public PackagingProductLinkData Link { get; private set; }

        public DeletePackagingLinkRequest(PackagingProductLinkData link)
        {
            Link = link;
        }

        /// <summary>
        /// Returns Up and never null, so every request of this type is flagged for upward sync.
        /// </summary>
        public override SyncDirection? SyncDirection
        {
            get
            {
                return Sync.SyncDirection.Up;
            }
        }
    }
}
