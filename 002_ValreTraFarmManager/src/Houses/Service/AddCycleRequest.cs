/*
 * Carries the input for adding a cycle to a house, and marks the request to sync up.
 */
using System;

using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Houses.Service
{
	public class AddCycleRequest : Request
	{
		public HouseData House { get; set; }
		public DateTime FillDate { get; set; }
		/// <summary>
		/// The handler stores 0 when this is null.
		/// </summary>
		public int? Area { get; set; }
		public decimal? CompostWeight { get; set; }
		public Houses.Data.SupplierData CompostSupplier { get; set; }
		public bool CompostHasSupplement { get; set; }
		public string Spawn { get; set; }
		public Houses.Data.SupplierData CasingSupplier { get; set; }
		public string Notes { get; set; }
		public decimal? Moisture { get; set; }

		/// <summary>
		/// When set, laid out over the new cycle from its fill date.
		/// </summary>
		public CropPlan CropPlan { get; set; }

		public DateTime StartPicking { get; set; }

        public override SyncDirection? SyncDirection
        {
            // Up only: the request goes from this side to the other, not back.
            get { return Sync.SyncDirection.Up; }
        }

        public string Type { get; set; }
    }
}
