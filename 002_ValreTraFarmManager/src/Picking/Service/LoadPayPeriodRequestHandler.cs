/*
 * Loads the pay records of one pay period, ready for payslips, sorted by sticker. Pickers,
 * including inactive ones, and work types are loaded into Guid lookups first. The header query's
 * per-row callback drops deleted records and copies the employee's details onto each record. Each
 * record then gets its PayPeriodTotal from a separate variance request. Detail rows are attached
 * last, because that step needs the lookup of kept records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadPayPeriodRequestHandler : DatabaseRequestHandler<LoadPayPeriodRequest, LoadPayPeriodResponse>
    {
        /// <summary>
        /// Lists the PayRecord columns explicitly, filtered by the pay period guid.
        /// </summary>
        private const string headerQuery = "SELECT [PPR_GUID] " +
                                           ",[PPR_PPD_GUID]  " +
                                           ",[PPR_PKR_GUID]  " +
                                           ",[PPR_WKT_GUID] " +
                                           ",[PPR_WEIGHT] " +
                                           ",[PPR_BONUS_WEIGHT] " +
                                           ",[PPR_TOTAL_WEIGHT] " +
                                           ",[PPR_VALUE] " +
                                           ",[PPR_BONUS_VALUE] " +
                                           ",[PPR_TOTAL_VALUE] " +
                                           ",[PPR_MINUTES] " +
                                           ",[PPR_TOTAL_MINUTES] " +
                                           ",[PPR_OVERTIME_MINUTES] " +
                                           ",[PPR_WEIGHT_PER_HOUR] " +
                                           ",[PPR_VALUE_PER_HOUR] " +
                                           ",[PPR_VARIANCE_PER_HOUR] " +
                                           ",[PPR_TARGET] " +
                                           ",[PPR_VARIANCE] " +
                                           ",[PPR_TOPUP] " +
                                           ",[PPR_ACTUAL_PAY] " +
                                           ",[PPR_TIME_DATA], [PPR_REFERENCE_VARIANCE_TOTAL], [PPR_STATUTORY_VALUE], [PPR_DELETED]" +
                                           " FROM PayRecord pr " +
                                           "WHERE pr.PPR_PPD_GUID=?";

        /// <summary>
        /// The parameter is the pay period guid, matched against PPD_PPD_GUID.
        /// </summary>
        private const string detailQuery = "SELECT PayRecordDetail.* FROM PayRecordDetail WHERE PPD_PPD_GUID =? ";

        public LoadPayPeriodRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override LoadPayPeriodResponse Handle(LoadPayPeriodRequest request)
        {
            // Inactive pickers are included so that records for staff who have since left still
            // find their picker.
            var pickers = Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest { ActiveOnly = false }).Pickers;
            var worktypes = Execute<GetWorkTypesRequest, GetWorkTypesResponse>(new GetWorkTypesRequest()).WorkTypes
                                        .ToDictionary(w => w.Guid);
            var pickerLookup = pickers.ToDictionary(p => p.Guid);
            // Despite its name this is a list, and it becomes the response's record list.
            var recordLookup = new List<PayRecordData>();
            Database.Query<PayRecordData>(headerQuery, p =>
            {
                // Deleted records are skipped before being added, so they get neither a variance
                // nor details.
                if (p.IsDeleted)
                {
                    return;
                }
                recordLookup.Add(p);
                PickerData picker;
                // A record whose picker is missing is still kept, but the error is logged and its
                // employee fields stay unset. Its null Sticker then sorts first.
                if (!pickerLookup.TryGetValue(p.PickerGuid, out picker))
                {
                    LogManager.Log<LoadPayPeriodRequestHandler>(new Exception(
                        $"Picker with GUID:{p.PickerGuid} was not found (LoadPayPeriodRequestHandler) but was in pay period: {request.PayPeriod.Guid}"));
                    return;
                }
                p.Employee = picker;
                p.Sticker = picker.Sticker;
                p.Forename = picker.Forename;
                p.Surname = picker.Surname;
                p.Reference = picker.Reference;
                p.EmailAddress = picker.Email;
                // EmailPayslip is true only for "Y", in any case. Emailed and Printed always start
                // false for a fresh load.
                p.EmailPayslip = string.Equals("Y", picker.EmailPayslip, StringComparison.OrdinalIgnoreCase);
                p.Emailed = false;
                p.Printed = false;
                p.EmailPin = picker.EmailPin;
                WorkTypeData wt;
                // A record with no work type looks up Guid.Empty, which leaves WorkType unset
                // unless a work type has that key.
                if (worktypes.TryGetValue(p.WorkTypeGuid.GetValueOrDefault(Guid.Empty), out wt))
                {
                    p.WorkType = wt;
                }
            }, request.PayPeriod.Guid);

            // Keys the kept records by Guid; a duplicate record Guid would make ToDictionary
            // throw.
            var pgLookup = recordLookup.ToDictionary(r => r.Guid);
            foreach (var payRecordData in recordLookup)
            {
                // Each record costs one extra request, so a period with 200 records makes 200
                // variance calls.
                payRecordData.PayPeriodTotal = GetVariance(payRecordData);
            }

            Database.Query<PayRecordDetailData>(detailQuery, pd =>
            {
                PayRecordData prd;
                // Details whose record was deleted or not loaded find no match and are dropped.
                if (pgLookup.TryGetValue(pd.PayRecordGuid, out prd))
                {
                    prd.Details.Add(pd);
                }
            }, request.PayPeriod.Guid);
            // The dates are formatted as culture-dependent short date strings, and all loaded
            // pickers are returned alongside the records.
            return new LoadPayPeriodResponse(
                recordLookup.OrderBy(p => p.Sticker).ToList(),
                request.PayPeriod.StartDate.ToShortDateString(),
                request.PayPeriod.EndDate.ToShortDateString()) { Pickers = pickers };
        }

        /// <summary>
        /// Asks for the reference-period variance of this employee and period, passing the record's
        /// own Variance as input.
        /// </summary>
        private decimal GetVariance(PayRecordData payRecordData)
        {
            return Execute<GetReferencePeriodVarianceRequest, GetReferencePeriodVarianceResponse>(
                    new GetReferencePeriodVarianceRequest
                    {
                        Employee = payRecordData.PickerGuid,
                        Period = payRecordData.PayPeriodGuid,
                        Variance = payRecordData.Variance
                    }).Variance;
        }
    }
}
