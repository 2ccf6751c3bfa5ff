/*
 * Carries an edited product to be saved and sent up; a null Product makes the handler return
 * without saving or clearing caches.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdateProductRequest : Request
    {
        public ProductData Product { get; set; }

        public override SyncDirection? SyncDirection
        {
            get
            {
                return Sync.SyncDirection.Up;
            }
        }
    }
}
