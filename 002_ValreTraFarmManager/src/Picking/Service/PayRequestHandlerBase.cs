/*
 * Turns pay-period, pay-record and pay-record-detail objects into Change entries keyed by database
 * column name. Each entry goes to the shared change tracker at low priority. Derived handlers
 * write to the database themselves and then call the matching Track overload with the change type.
 * The Track methods never touch the database. Optional numeric columns are included only when they
 * hold a value, while keys, time data and a few totals are always sent.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Json;

namespace ValreTra.FarmManager.Picking.Service
{
    public abstract class PayRequestHandlerBase<TRequest,TResponse> : DatabaseRequestHandler<TRequest, TResponse>
        where TRequest:Request
        where TResponse:Response
    {
        /// <summary>
        /// Shared with derived handlers, which also queue their own delete changes through it
        /// directly.
        /// </summary>
        protected readonly IChangeTracker changeTracker;

        protected PayRequestHandlerBase(IDatabase database, IChangeTracker changeTracker) : base(database)
        {
            this.changeTracker = changeTracker;
        }

        /// <summary>
        /// Sends every PayPeriod column without conditions. An insert or update change therefore
        /// carries the period's complete state, including its reference-period sequence and
        /// variance totals.
        /// </summary>
        protected void Track(PayPeriodData pp, ChangeType changeType)
        {
            var change = new Change();
            change.ChangeType = changeType;
            change.Priority = ChangePriority.Low;
            change.TableName = "PayPeriod";
            change.Changes.Add("PPD_GUID", pp.Guid);
            change.Changes.Add("PPD_FRM_GUID", pp.FarmGuid);
            change.Changes.Add("PPD_YEAR", pp.Year);
            change.Changes.Add("PPD_WEEK", pp.Week);
            change.Changes.Add("PPD_START_DATE", pp.StartDate);
            change.Changes.Add("PPD_END_DATE", pp.EndDate);
            change.Changes.Add("PPD_REFERENCE_PERIOD", pp.ReferencePeriod);
            change.Changes.Add("PPD_REFERENCE_PERIOD_SEQUENCE", pp.ReferencePeriodSequence);
            change.Changes.Add("PPD_VARIANCE_PAID", pp.VariancePaid);
            change.Changes.Add("PPD_VARIANCE_TOTAL", pp.VarianceTotal);            
            changeTracker.Track(change);
        }

        /// <summary>
        /// Always sends the record key, pay period and picker. The remaining numeric columns depend
        /// on which values are present.
        /// </summary>
        protected void Track(PayRecordData pp, ChangeType changeType)
        {
            var change = new Change();
            change.ChangeType = changeType;
            change.Priority = ChangePriority.Low;
            change.TableName = "PayRecord";

            change.Changes.Add("PPR_GUID", pp.Guid);
            change.Changes.Add("PPR_PPD_GUID", pp.PayPeriodGuid);
            change.Changes.Add("PPR_PKR_GUID", pp.PickerGuid);

            // Each nullable column is added only when it has a value. A record whose Weight is
            // null produces no PPR_WEIGHT entry at all, rather than an entry holding null, so the
            // column is absent from the change.
            if (pp.WorkTypeGuid.HasValue)
            {
                change.Changes.Add("PPR_WKT_GUID", pp.WorkTypeGuid);
            }
            if (pp.Weight.HasValue)
            {
                change.Changes.Add("PPR_WEIGHT", pp.Weight);
            }
            if (pp.BonusWeight.HasValue)
            {
                change.Changes.Add("PPR_BONUS_WEIGHT", pp.BonusWeight);
            }
            if (pp.TotalWeight.HasValue)
            {
                change.Changes.Add("PPR_TOTAL_WEIGHT", pp.TotalWeight);
            }
            if (pp.Value.HasValue)
            {
                change.Changes.Add("PPR_VALUE", pp.Value);
            }
            if (pp.BonusValue.HasValue)
            {
                change.Changes.Add("PPR_BONUS_VALUE", pp.BonusValue);
            }
            if (pp.TotalValue.HasValue)
            {
                change.Changes.Add("PPR_TOTAL_VALUE", pp.TotalValue);
            }
            if (pp.Minutes.HasValue)
            {
                change.Changes.Add("PPR_MINUTES", pp.Minutes);
            }
            if (pp.TotalMinutes.HasValue)
            {
                change.Changes.Add("PPR_TOTAL_MINUTES", pp.TotalMinutes);
            }
            if (pp.OvertimeMinutes.HasValue)
            {
                change.Changes.Add("PPR_OVERTIME_MINUTES", pp.OvertimeMinutes);
            }
            if (pp.WeightPerHour.HasValue)
            {
                change.Changes.Add("PPR_WEIGHT_PER_HOUR", pp.WeightPerHour);
            }
            if (pp.ValuePerHour.HasValue)
            {
                change.Changes.Add("PPR_VALUE_PER_HOUR", pp.ValuePerHour);
            }
            if (pp.VariancePerHour.HasValue)
            {
                change.Changes.Add("PPR_VARIANCE_PER_HOUR", pp.VariancePerHour);
            }
            if (pp.Target.HasValue)
            {
                change.Changes.Add("PPR_TARGET", pp.Target);
            }
            if (pp.Variance.HasValue)
            {
                change.Changes.Add("PPR_VARIANCE", pp.Variance);
            }
            if (pp.TopUp.HasValue)
            {
                change.Changes.Add("PPR_TOPUP", pp.TopUp);
            }
            if (pp.ActualPay.HasValue)
            {
                change.Changes.Add("PPR_ACTUAL_PAY", pp.ActualPay);
            }
            // Time is always serialized to a JSON string, even when the optional numeric fields
            // are missing.
            change.Changes.Add("PPR_TIME_DATA", JsonSerialization.Serialize(pp.Time));

            // PayPeriodTotal is stored under the PPR_REFERENCE_VARIANCE_TOTAL column. This column
            // and the two after it are added without a HasValue check.
            change.Changes.Add("PPR_REFERENCE_VARIANCE_TOTAL", pp.PayPeriodTotal);
            change.Changes.Add("PPR_STATUTORY_VALUE", pp.StatutoryValue);
            change.Changes.Add("PPR_DAYS_WORKED", pp.DaysWorked);
            
            changeTracker.Track(change);
        }

        /// <summary>
        /// Detail columns use the same PPD_ prefix as PayPeriod. Here PPD_GUID is the detail's own
        /// key, PPD_PPR_GUID points to its pay record and PPD_PPD_GUID points to its pay period.
        /// </summary>
        protected void Track(PayRecordDetailData d, ChangeType changeType)
        {
            var change = new Change();
            change.ChangeType = changeType;
            change.Priority = ChangePriority.Low;
            change.TableName = "PayRecordDetail";
            change.Changes.Add("PPD_GUID", d.Guid);
            change.Changes.Add("PPD_PPR_GUID", d.PayRecordGuid);
            change.Changes.Add("PPD_PPD_GUID", d.PayPeriodGuid);
            change.Changes.Add("PPD_DESCRIPTION", d.Description);

            if (d.ProductGuid.HasValue)
            {
                change.Changes.Add("PPD_PRD_GUID", d.ProductGuid);
            }
            if (d.Quantity.HasValue)
            {
                change.Changes.Add("PPD_QUANTITY", d.Quantity);
            }
            if (d.Weight.HasValue)
            {
                change.Changes.Add("PPD_WEIGHT", d.Weight);
            }
            if (d.Value.HasValue)
            {
                change.Changes.Add("PPD_VALUE", d.Value);
            }
            if (d.BonusValue.HasValue)
            {
                change.Changes.Add("PPD_BONUS_VALUE", d.BonusValue);
            }
            if (d.BonusWeight.HasValue)
            {
                change.Changes.Add("PPD_BONUS_WEIGHT", d.BonusWeight);
            }

            // TotalValue is written without a HasValue check, unlike the optional columns around
            // it.
            change.Changes.Add("PPD_TOTAL_VALUE", d.TotalValue);

            if (d.TotalWeight.HasValue)
            {
                change.Changes.Add("PPD_TOTAL_WEIGHT", d.TotalWeight);
            }

            // StatutoryValue is also sent without a HasValue check, just before the change is
            // queued.
            change.Changes.Add("PPD_STATUTORY_VALUE", d.StatutoryValue);
            changeTracker.Track(change);
        }
    }
}
