/*
 * Carries the house to add, and marks the request to sync up.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Houses.Service
{
	public class AddHouseRequest : Request
	{
		public HouseData House { get; set; }

        public override SyncDirection? SyncDirection
        {
            get { return Sync.SyncDirection.Up; }
        }
    }
}
