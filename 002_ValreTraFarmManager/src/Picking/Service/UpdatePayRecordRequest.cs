/*
 * Carries the pay records to save, the details to remove and a notify flag that defaults to true.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Sync;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePayRecordRequest : Request
    {
        public UpdatePayRecordRequest(List<PayRecordData> records, List<PayRecordDetailData> toDelete, bool notify=true)
        {
            this.Notify = notify;
            this.Records = records;
            this.ToDelete = toDelete;
        }

        public bool Notify { get; }

        public List<PayRecordData> Records { get; private set; }

        public List<PayRecordDetailData> ToDelete { get; private set; }

        /// <summary>
        /// Without notification the request reports no sync direction; with it, changes go up. The
        /// same flag decides whether the handler publishes PayRecordUpdated.
        /// </summary>
        public override ValreTra.FarmManager.Sync.SyncDirection? SyncDirection
        {
            get
            {
                if(this.Notify == false)
                {
                    return null;
                }

                return ValreTra.FarmManager.Sync.SyncDirection.Up;
            }
        }
    }
}
