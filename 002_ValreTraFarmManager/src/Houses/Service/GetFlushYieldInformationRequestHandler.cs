/*
 * Builds a per-picker yield and value report for one flush of a house cycle, both for the flush so
 * far and for the single request date. It reads the cycle, the full picker list through a nested
 * GetPickersRequest, the flush's recorded days from HouseTotal, and picking records grouped by
 * picker and product for two date ranges. Each picker gets one PickerFlushYieldInformation,
 * created on first sight by BuildPickerFlushYield and shared between the flush loop and the date
 * loop through a dictionary and a list. Header fields come from the request, the cycle, the house
 * and the optional HouseCycleFlush targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetFlushYieldInformationRequestHandler : DatabaseRequestHandler<GetFlushYieldInformationRequest, GetFlushYieldInformationResponse>
    {
        public GetFlushYieldInformationRequestHandler(IDatabase database)
            : base(database)
        {
            this.ReadOnly = false;
        }

        /// <summary>
        /// Shape of the single row from the HouseTotal count query: how many rows the flush has up
        /// to the date, and the earliest of their dates.
        /// </summary>
        public class FlushInfo
        {
            public int DaysOfFlush { get; set; }
            public DateTime StartDate { get; set; }
        }

        /// <summary>
        /// One row of flushSQL: a picker's summed quantity of one product at one audited weight,
        /// picking value and category.
        /// </summary>
        public class FlushPickerProduct
        {
            public Guid PickerGuid { get; set; }
            public Guid ProductGuid { get; set; }
            public int Quantity { get; set; }
            public decimal Weight { get; set; }
            public decimal PickingValue { get; set; }
            public string Category { get; set; }
        }

        /// <summary>
        /// Rows are also grouped by audited weight and value, so one picker and product may return
        /// several rows when audits differ, and the loops add them all. Parameters are start date,
        /// end date and house, both dates inclusive; the house and dates alone select records,
        /// while the cycle and flush only set the start date.
        /// </summary>
        private const string flushSQL = " select pre_pkr_guid [PickerGuid], pre_prd_guid [ProductGuid], sum(pre_quantity) [Quantity], PRA_WEIGHT [Weight], PRA_PICKING_VALUE [PickingValue], prd_Category [Category] from PickingRecord" +
            "\tinner join ProductAudit on pre_pra_guid = pra_guid" +
            "\tinner join Product on pre_prd_guid = prd_guid" +
            " where pre_date >= ? AND pre_date <= ? AND pre_hse_guid=? group by pre_pkr_guid, pre_prd_guid, PRA_WEIGHT, PRA_PICKING_VALUE,prd_Category order by PRE_PKR_GUID, pre_prd_guid";

        public override GetFlushYieldInformationResponse Handle(GetFlushYieldInformationRequest request)
        {
            HouseCycleData cycle = Database.Get<HouseCycleData>(request.CycleGuid);

            // Every picker that appears in the picking records must be in this lookup, because
            // BuildPickerFlushYield indexes it directly and a missing key throws.
            Dictionary<Guid, PickerData> pkrs = Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest()).Pickers.ToDictionary(p => p.Guid);

            // Days are counted up to and including the request date. If the flush has no totals
            // yet, StartDate comes back as the MIN of no rows, and the flush query then starts
            // from the request date instead.
            FlushInfo flushInfo = Database.Query<FlushInfo>("SELECT COUNT(*) [DaysOfFlush], MIN(HTL_DATE) StartDate FROM HouseTotal WHERE HTL_HCY_GUID=? AND HTL_FLUSH=? AND HTL_DATE <= ? ",
                new object[] { request.CycleGuid, request.Flush, request.Date }).FirstOrDefault();

            List<FlushPickerProduct> flushPickerProductList = Database.Query<FlushPickerProduct>(flushSQL, new object[] { flushInfo.DaysOfFlush > 0 ? flushInfo.StartDate : request.Date, request.Date, request.HouseGuid });
            // This pass covers only the request date, so DateYield and DateValue describe that day
            // while FlushYield and FlushValue cover the whole range.
            List<FlushPickerProduct> dateflushPickerProduct = Database.Query<FlushPickerProduct>(flushSQL, new object[] { request.Date, request.Date, request.HouseGuid });

            // Only area rows without a date are used, keyed by picker; a second such row for the
            // same picker, cycle and flush makes ToDictionary throw.
            Dictionary<Guid, HouseCycleFlushAreaData> pickingarea = Database.Query<HouseCycleFlushAreaData>("SELECT * FROM HouseCycleFlushArea WHERE HFA_HCY_GUID=? AND HFA_FLUSH=? AND HFA_DATE IS NULL", new object[] { request.CycleGuid, request.Flush })
                .ToDictionary(a => a.PickerGuid);

            // The dictionary finds a picker's entry, and the list keeps the order entries were
            // created in, which follows the query's ordering by picker Guid.
            Dictionary<Guid, PickerFlushYieldInformation> pickerInfo = new Dictionary<Guid, PickerFlushYieldInformation>();
            List<PickerFlushYieldInformation> pickerInfoList = new List<PickerFlushYieldInformation>();

            foreach (FlushPickerProduct record in flushPickerProductList)
            {
                PickerFlushYieldInformation o = null;

                if (!pickerInfo.TryGetValue(record.PickerGuid, out o))
                {
                    o = BuildPickerFlushYield(record, pkrs, pickerInfoList, pickerInfo, pickingarea, cycle);
                }

                // Example: 12 units at weight 0.25 and picking value 0.10 add 1.20 to value and 3
                // to yield, and the same 3 goes to the per-category tally.
                o.FlushValue += record.PickingValue * record.Quantity;
                o.FlushYield += record.Weight * record.Quantity;

                o.AddFlushCategory(record.Category, record.Weight * record.Quantity);
            }

            foreach (FlushPickerProduct record in dateflushPickerProduct)
            {
                PickerFlushYieldInformation o = null;

                // The flush range always ends on the request date, so pickers seen here are
                // normally already present; the build call covers any who are not.
                if (!pickerInfo.TryGetValue(record.PickerGuid, out o))
                {
                    o = BuildPickerFlushYield(record, pkrs, pickerInfoList, pickerInfo, pickingarea, cycle);
                }
                
                o.DateValue += record.PickingValue * record.Quantity;
                o.DateYield += record.Weight * record.Quantity;

                o.AddDateCategory(record.Category, record.Weight * record.Quantity);
            }

            FlushYieldInformation flushRecord = new FlushYieldInformation();
            flushRecord.Date = request.Date;
            flushRecord.CycleGuid = request.CycleGuid;
            // This is the count of HouseTotal rows up to the date, not the calendar days since
            // StartDate.
            flushRecord.DayOfFlush = flushInfo.DaysOfFlush;
            flushRecord.PickerYield = pickerInfoList;
            flushRecord.Flush = request.Flush;
            flushRecord.HouseGuid = request.HouseGuid;
            flushRecord.HouseName = Database.Get<HouseData>(request.HouseGuid).Name;
            // A missing compost weight reports as 0.
            flushRecord.FillWeight = cycle.CompostWeight ?? 0;
            flushRecord.FillArea = cycle.Area;

            HouseCycleFlushData hcf = Database.Query<HouseCycleFlushData>("SELECT * FROM HouseCycleFlush WHERE HCF_HCY_GUID=? AND HCF_FLUSH=?", new object[] { request.CycleGuid, request.Flush })
                .FirstOrDefault();

            // Without a HouseCycleFlush row, the targets and the supervisor keep their defaults.
            if (hcf != null)
            {
                flushRecord.TargetYield = hcf.TargetYield ?? 0;
                flushRecord.TargetValuePerMeter = hcf.TargetValuePerMeter ?? 0;

                // A supervisor is loaded only when it is set to a non-empty Guid.
                if ((hcf.SupervisorGuid.HasValue) && (hcf.SupervisorGuid.Value != Guid.Empty))
                {
                    flushRecord.Supervisor = Database.Get<PickerData>(hcf.SupervisorGuid);
                }
            }

            return new GetFlushYieldInformationResponse
            {
                FlushYieldInformation = flushRecord
            };
        }

        /// <summary>
        /// Creates a picker's entry and registers it in both the dictionary and the list, so later
        /// rows for the same picker accumulate into it.
        /// </summary>
        private static PickerFlushYieldInformation BuildPickerFlushYield(FlushPickerProduct flushPickerProduct, Dictionary<Guid, PickerData> pkrs, List<PickerFlushYieldInformation> pickerInfoList, Dictionary<Guid, PickerFlushYieldInformation> pickerInfo, Dictionary<Guid, HouseCycleFlushAreaData> pickingarea, HouseCycleData cycle)
        {
            PickerFlushYieldInformation pickerinfo = new PickerFlushYieldInformation();

            pickerinfo.PickerGuid = flushPickerProduct.PickerGuid;

            var picker = pkrs[pickerinfo.PickerGuid];
            pickerinfo.PickerName = string.Format("{0} {1}", picker.Forename, picker.Surname);
            pickerinfo.PickerSticker = picker.Sticker;

            // Compost per area is a cycle figure, the same for every picker, scaled by 100 before
            // dividing: 20000 compost weight over area 400 gives 5000. A zero area gives 0 instead
            // of dividing by zero.
            pickerinfo.KgCompostPerMeter = cycle.Area == 0 ? 0 : (cycle.CompostWeight ?? 0) * 100 / cycle.Area;
            // Pickers without an undated area row keep the default Area.
            if (pickingarea.ContainsKey(pickerinfo.PickerGuid))
            {
                pickerinfo.Area = pickingarea[pickerinfo.PickerGuid].Area;
            }

            pickerInfoList.Add(pickerinfo);
            pickerInfo[pickerinfo.PickerGuid] = pickerinfo;
            return pickerinfo;
        }
    }
}
