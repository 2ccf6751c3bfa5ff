/*
 * Deletes a pay period and everything under it, first in the local database and then as delete
 * changes for the change tracker. Local deletes run children first: details, then records, then
 * the period itself. The tracked changes follow the same order and are all keyed by the period
 * Guid, so one change covers all the details and all the records of that period.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Picking.Data;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class RollbackPayPeriodRequestHandler : DatabaseRequestHandler<RollbackPayPeriodRequest, RollbackPayPeriodResponse>
    {
        private readonly IChangeTracker changeTracker;

        public RollbackPayPeriodRequestHandler(IDatabase database, IChangeTracker changeTracker)  : base(database)
        {
            this.changeTracker = changeTracker;
            this.ReadOnly = false;
        }

        public override RollbackPayPeriodResponse Handle(RollbackPayPeriodRequest request)
        {
            // The period is reloaded by Guid and may be missing. In that case only its local
            // delete is skipped; the child deletes and all three changes still happen.
            PayPeriodData pp = Database.Get<PayPeriodData>(request.Period.Guid);
            // Only the key column is selected, because the loaded objects are used only as delete
            // targets.
            var list = Database.Query<PayRecordData>("SELECT PPR_GUID FROM PayRecord WHERE PPR_PPD_GUID=?", request.Period.Guid);

            foreach(var detail in Database.Query<PayRecordDetailData>("SELECT PPD_GUID FROM PayRecordDetail Where PPD_PPD_GUID=?", request.Period.Guid))
            {
                Database.Delete(detail);
            }
            foreach (var rec in list)
            {
                Database.Delete(rec);
            }
            if(pp != null)
            {
                Database.Delete(pp);
            }

            // Keyed on PPD_PPD_GUID, the detail's pay-period column, rather than on each detail's
            // own key.
            var changeRecordDetail = new Change();
            changeRecordDetail.ChangeType = ChangeType.Delete;
            changeRecordDetail.TableName = "PayRecordDetail";
            changeRecordDetail.Priority = ChangePriority.Low;
            changeRecordDetail.Changes.Add("PPD_PPD_GUID", request.Period.Guid);
            changeTracker.Track(changeRecordDetail);
            
            var change = new Change();
            change.ChangeType = ChangeType.Delete;
            change.TableName = "PayRecord";
            change.Priority = ChangePriority.Low;
            change.Changes.Add("PPR_PPD_GUID", request.Period.Guid);
            changeTracker.Track(change);

            var changePeriod = new Change();
            changePeriod.ChangeType = ChangeType.Delete;
            changePeriod.TableName = "PayPeriod";
            changePeriod.Priority = ChangePriority.Low;
            changePeriod.Changes.Add("PPD_GUID", request.Period.Guid);
            changeTracker.Track(changePeriod);

            return new RollbackPayPeriodResponse();
        }
    }
}
