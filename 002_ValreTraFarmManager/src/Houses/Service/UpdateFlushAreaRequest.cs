/*
 * Immutable request to set one picker's area for a house cycle and flush, with every value fixed
 * in the constructor.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Houses.Service
{
    public class UpdateFlushAreaRequest : Request
    {
        /// <summary>
        /// Three parameters share the Guid type, so swapping them still compiles; keep the order
        /// cycle, house, picker.
        /// </summary>
        public UpdateFlushAreaRequest(Guid houseCycleGuid, Guid houseGuid, Guid pickerGuid, int flush, decimal area)
        {
            this.HouseCycleGuid = houseCycleGuid;
            this.HouseGuid = houseGuid;
            this.PickerGuid = pickerGuid;
            this.Flush = flush;
            this.Area = area;
        }

        public Guid HouseCycleGuid { get; private set; }
        public Guid PickerGuid { get; private set; }
        public Guid HouseGuid { get; private set; }
        public int Flush { get; private set; }
        public decimal Area { get; private set; }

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
