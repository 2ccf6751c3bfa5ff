/*
 * Names the cycle to delete by its Guid; it syncs in both directions.
 */
using System;

using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Houses.Service
{
	public class DeleteCycleRequest : Request
	{
		public Guid Cycle { get; set; }

        public override SyncDirection? SyncDirection
        {
            get { return Sync.SyncDirection.Both; }
        }
    }
}
