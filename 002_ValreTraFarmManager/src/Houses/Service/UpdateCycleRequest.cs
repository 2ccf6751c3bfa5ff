/*
 * Request carrying a full HouseCycleData that overwrites the stored cycle.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Houses.Service
{
    public class UpdateCycleRequest : Request
    {
        public HouseCycleData Cycle { get; set; }

        /// <summary>
        /// Fixed to Up for every instance, so this request is always marked for upward sync.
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
