/*
 * Builds per-picker picking-rate rows for a date range. Handle fetches every picker through a
 * nested GetPickersRequest and loads per-picker totals in one of two ways: from the pre-summed
 * PickingTotal table when no houses are given, or by aggregating PickingRecord and TIME rows for
 * the chosen houses. It can also add weekly rows for the eight weeks ending at End, plus summed
 * picking area. Only pickers with non-zero weight get a PickingRate, and each one is finished with
 * Calculate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Houses.Data;
using System.ComponentModel;

namespace ValreTra.FarmManager.Picking.Service
{
    class GetPickingRatesRequestHandler : DatabaseRequestHandler<GetPickingRatesRequest, GetPickingRatesResponse>
    {
        public GetPickingRatesRequestHandler(IDatabase database)
            : base(database)
        {
            this.ReadOnly = true;
        }

        public override GetPickingRatesResponse Handle(GetPickingRatesRequest request)
        {
            var pickers = Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest()).Pickers;
            // A null or empty house list means the summary table is used. LoadFromPickingRecords
            // needs at least one house, because an empty list would leave an empty OR group in its
            // SQL.
            Dictionary<Guid, PickingTotalData> totals = null;
            if (request.Houses == null || request.Houses.Count == 0)
            {
                totals = LoadFromPickerTotalTable(request);
            }
            else
            {
                totals = LoadFromPickingRecords(request);
            }
            // The weekly window runs from 56 days before End up to End, both inclusive. Rows are
            // grouped by year and SQLite %W week number, so up to nine week rows can come back per
            // picker. When Load8Weeks is false, an empty lookup is used instead, and Contains is
            // false for every picker.
            var ratelookup = request.Load8Weeks ? Database.Query<AveragePickingRate>(@"SELECT PTL_PKR_GUID PickerGuid, strftime('%Y',PTL_DATE) Year, strftime('%W', PTL_DATE) Week, SUM(PTL_TIME_MINUTES) Time, SUM(PTL_WEIGHT) Weight, SUM(PTL_VALUE) Value
FROM PickingTotal where date(PTL_DATE) >= date(?) AND date(PTL_DATE) <= date(?) GROUP BY PTL_PKR_GUID, strftime('%Y',PTL_DATE), strftime('%W',PTL_DATE)",
                request.End.Date.AddDays(-8 * 7), request.End.Date).ToLookup(t => t.PickerGuid)
                                                    : Enumerable.Empty<AveragePickingRate>().ToLookup(x => Guid.Empty);
            // GROUP BY yields one row per picker, so ToDictionary never meets a duplicate key.
            var areas = Database.Query<PickingAreaData>(@"SELECT PAR_PKR_GUID, SUM(PAR_AREA) PAR_AREA FROM PickingArea WHERE PAR_DATE >=? AND PAR_DATE <= ?  GROUP BY PAR_PKR_GUID ",
                request.Start.Date, request.End.Date).ToDictionary(a=>a.PickerGuid);

            List<PickingRate> list = new List<PickingRate>();
            foreach (var p in pickers)
            {
                PickingTotalData pd;
                // Pickers with no totals, or with null or zero weight, are left out of the result.
                // This also drops pickers who have only time recorded.
                if (totals.TryGetValue(p.Guid, out pd))
                {
                    if (pd.Weight.GetValueOrDefault() != 0)
                    {
                        PickingRate rate = new PickingRate();
                        rate.Team = p.Team;
                        rate.PickerGuid = p.Guid;
                        rate.Picker = string.Format("{0} - {1} {2}", p.Sticker, p.Forename, p.Surname);
                        rate.Time = pd.TimeInMinutes;
                        rate.Weight = Convert.ToDouble(pd.Weight.GetValueOrDefault());
                        rate.Value = Convert.ToDouble(pd.Value.GetValueOrDefault());
                        if (p.WorkType != null)
                        {
                            rate.TargetWeight = Convert.ToDouble(p.WorkType.TargetPickingWeight.GetValueOrDefault());
                            rate.TargetWeightPerHour = Convert.ToDouble(p.WorkType.TargetPickingWeightPerHour.GetValueOrDefault());
                            rate.TargetValuePerHour = Convert.ToDouble(p.WorkType.HourRate);

                        }
                        PickingAreaData ad;
                        if (areas.TryGetValue(p.Guid, out ad))
                        {
                            rate.Area = Convert.ToDouble(ad.Area);
                        }
                        if (ratelookup.Contains(rate.PickerGuid))
                        {
                            // Weeks with no weight or no time are skipped. The rest are added
                            // oldest first, and each is given the picker's targets before being
                            // added.
                            foreach (var r in ratelookup[rate.PickerGuid].Where(r => r.Weight > 0 && r.Time > 0).OrderBy(r => r.Year).ThenBy(r => r.Week))
                            {
                                r.TargetValuePerHour = rate.TargetValuePerHour;
                                r.TargetWeight = rate.TargetWeight;
                                r.TargetWeightPerHour = rate.TargetWeightPerHour;
                                rate.Rates.Add(r);
                            }
                        }
                        // Calculate is called only after Time, Weight, Value, the targets, Area
                        // and Rates are filled in.
                        rate.Calculate();
                        list.Add(rate);
                    }
                }
            }
            return new GetPickingRatesResponse(list);
        }

        /// <summary>
        /// Both queries share one parameter array: Start, End, then one Guid per house. This
        /// matches their placeholder order, since each house adds one "=?" term to each OR list.
        /// </summary>
        private Dictionary<Guid, PickingTotalData> LoadFromPickingRecords(GetPickingRatesRequest request)
        {
            List<string> pickings = new List<string>();
            List<string> timings = new List<string>();
            List<object> param = new List<object>();
            param.Add(request.Start.Date);
            param.Add(request.End.Date);
            foreach (var h in request.Houses)
            {
                param.Add(h.Guid);
                pickings.Add(" PRE_HSE_GUID=? ");
                timings.Add(" TMS_HSE_GUID=? ");
            }
            // Rows are grouped by picker, weight and value, then summed per picker in memory. For
            // example, 10 units at weight 2 and 5 units at weight 3 give rows of 20 and 15, for a
            // total of 35. The picker column is aliased to the PickingTotal name so these rows
            // fill PickingTotalData the same way as the table query.
            var pickingTotal = Database.Query<PickingTotalData>(string.Format(@"SELECT PRE_PKR_GUID PTL_PKR_GUID, PRA_WEIGHT *SUM(PRE_QUANTITY) PTL_WEIGHT, PRA_PICKING_VALUE* SUM(PRE_QUANTITY) PTL_VALUE 
 FROM PickingRecord inner join ProductAudit on pre_pra_guid=pra_guid where date(PRE_DATE) >= date(?) AND date(PRE_DATE) <= date(?) AND ({0}) GROUP BY PRE_PKR_GUID, PRA_WEIGHT, PRA_PICKING_VALUE"
                , string.Join(" OR ", pickings)), param.ToArray()).GroupBy(p => p.PickerGuid).
                Select(p => new PickingTotalData { PickerGuid = p.Key, Weight = p.Sum(pv => pv.Weight.GetValueOrDefault()), Value = p.Sum(pv => pv.Value.GetValueOrDefault()) }).ToDictionary(t => t.PickerGuid);
            // Each TIME row sets TimeInMinutes on that picker's entry. If the picker has time but
            // no picking, a new entry with no weight is created, and Handle later drops it.
            Database.Query<TimeData>(string.Format(@"SELECT TMS_PKR_GUID, SUM(TMS_TOTAL) TMS_TOTAL FROM [TIME] 
 WHERE TMS_DATE >= ? AND TMS_DATE <= ? AND ({0}) GROUP BY TMS_PKR_GUID ", string.Join(" OR ", timings)), (t) =>
                {
                    PickingTotalData tot;
                    if (!pickingTotal.TryGetValue(t.PickerGuid, out tot))
                    {
                        tot = new PickingTotalData();
                        tot.PickerGuid = t.PickerGuid;
                        pickingTotal.Add(t.PickerGuid, tot);
                    }
                    tot.TimeInMinutes = t.Total;
                }, param.ToArray());
            return pickingTotal;
        }

        /// <summary>
        /// Sums PickingTotal rows per picker over the inclusive Start-to-End date range, with no
        /// house filter.
        /// </summary>
        private Dictionary<Guid, PickingTotalData> LoadFromPickerTotalTable(GetPickingRatesRequest request)
        {
            return Database.Query<PickingTotalData>(@"SELECT PTL_PKR_GUID, SUM(PTL_TIME_MINUTES) PTL_TIME_MINUTES, SUM(PTL_WEIGHT) PTL_WEIGHT, SUM(PTL_VALUE) PTL_VALUE FROM PickingTotal where date(PTL_DATE) >= date(?) AND date(PTL_DATE) <= date(?) GROUP BY PTL_PKR_GUID",
                                                request.Start.Date, request.End.Date).ToDictionary(t => t.PickerGuid);
        }

        
    }

    public class GetPickingRatesResponse : Response
    {
        public List<PickingRate> PickingRates { get; private set; }

        public GetPickingRatesResponse(List<PickingRate> rate)
        {
            this.PickingRates = rate;
        }
    }
}
