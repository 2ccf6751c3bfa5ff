/*
 * Builds a per-picker summary for one reference period. It first loads the picker list into a
 * dictionary keyed by Guid. When details are requested, it then loads every non-deleted pay record
 * in the period, grouped by picker. Last it runs an aggregate query; each summary row it returns
 * is attached to its picker and, if loaded, to that picker's records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadReferencePeriodOverviewRequestHandler : DatabaseRequestHandler<LoadReferencePeriodOverviewRequest, LoadReferencePeriodOverviewResponse>
    {
        /// <summary>
        /// Sums each picker's pay-record totals across all pay periods that share the reference
        /// period. The two placeholders take the period number and false, so rows whose PPR_DELETED
        /// is null or false are counted. The inner join on Picker drops records with no matching
        /// picker row, and the rows come back ordered by sticker.
        /// </summary>
        private const string query = " select PKR_GUID PickerGuid, PKR_REFERENCE PickerReference, PKR_STICKER PickerSticker, PKR_NAME PickerName, PKR_SURNAME PickerSurname, " +
                                    " SUM(PPR_TOTAL_WEIGHT) [Weight], SUM(PPR_TOTAL_VALUE) Value, SUM(PPR_TOPUP) Topup, " +
                                    "  SUM(PPR_TOTAL_MINUTES) [Minutes], SUM(PPR_STATUTORY_VALUE) Statutory, SUM(PPR_TARGET) Calculated, " +
                                    "  SUM(PPR_VARIANCE) Variance " +
                                    " from PayRecord " +
                                    " inner join PayPeriod on PPD_GUID = PPR_PPD_GUID " +
                                    " inner join Picker on " +
                                    " PPR_PKR_GUID = pkr_guid " +
                                    " where PPD_REFERENCE_PERIOD=? and (PPR_DELETED IS NULL OR PPR_DELETED=?) " +
                                    "  group by PKR_GUID, PKR_REFERENCE, PKR_STICKER, PKR_NAME, PKR_SURNAME " +
                                    " order by pkr_sticker ";

        public LoadReferencePeriodOverviewRequestHandler(IDatabase database) : base(database)
        {
            this.ReadOnly = true;
        }

        public override LoadReferencePeriodOverviewResponse Handle(LoadReferencePeriodOverviewRequest request)
        {
            // ToDictionary throws if two returned pickers share a Guid. A summary row whose picker
            // is not in this result keeps its Employee unset.
            var employees = this.Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest()).Pickers.ToDictionary(pkr => pkr.Guid);
            ILookup<Guid, PayRecordData> payrecordLookup = null;

            if (request.LoadDetails == true)
            {
                // Uses the same filter as the summary query. Ordering by picker and then by start
                // date means ToLookup keeps each picker's records in start-date order; for
                // example, three weekly records come back earliest first.
                var q1 = "SELECT PayRecord.* FROM PayRecord " +
                    " inner join PayPeriod on PPR_PPD_GUID=PPD_GUID " +
                    " WHERE PPD_REFERENCE_PERIOD=? AND (PPR_DELETED IS NULL OR PPR_DELETED=?) " +
                    " ORDER BY PPR_PKR_GUID, PPD_START_DATE asc ";
                var records = this.Database.Query<PayRecordData>(q1, request.Period, false);
                payrecordLookup = records.ToLookup(r => r.PickerGuid);
            }

            LoadReferencePeriodOverviewResponse response = new LoadReferencePeriodOverviewResponse();
            // The callback receives each mapped summary row and joins it to the picker dictionary
            // and the optional record lookup.
            response.Details = this.Database.Query<ReferencePeriodPickerOverview>(query, rp =>
            {
                if (employees.TryGetValue(rp.PickerGuid, out var matching))
                {
                    rp.Employee = matching;
                }
                // The lookup stays null when LoadDetails is false, so Records is left untouched.
                if (payrecordLookup != null)
                {
                    if (payrecordLookup.Contains(rp.PickerGuid))
                    {
                        rp.Records.AddRange(payrecordLookup[rp.PickerGuid]);
                    }
                }
            }, request.Period, false);

            return response;
        }
    }
}
