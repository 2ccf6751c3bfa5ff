/*
 * Carries a batch of picking records to insert or update, with Both as its sync direction. The
 * list is stored as given without a check and must not be null, because the handler iterates over
 * it directly.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickingRecordsRequest : Infrastructure.ServiceLayer.Request
    {
        public List<PickedQuantity> Records { get; private set; }

        public UpdatePickingRecordsRequest(List<PickedQuantity> records)
        {
            this.Records = records;
        }

        public override SyncDirection? SyncDirection
        {
            get
            {
                return Sync.SyncDirection.Both;
            }
        }
    }
}
