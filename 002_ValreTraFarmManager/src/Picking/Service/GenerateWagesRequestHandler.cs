/*
 * Builds per-picker wage totals for a date range. Handle reads daily picking rows sorted by picker
 * and fetches pickers and work types through two nested requests. It folds consecutive rows for
 * the same picker into one Wage, skipping pickers whose work type is not Picking. Bonus rows feed
 * the bonus weight and value, other rows feed the ordinary ones, and minutes are summed for both.
 * A final pass hands each wage's work type and total minutes to WeightExtensions.DoCalculations to
 * get overtime, ordinary minutes and pay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;

using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Configuration.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GenerateWagesRequestHandler : DatabaseRequestHandler<GenerateWagesRequest, GenerateWagesResponse>
    {
        /// <summary>
        /// Both placeholders take the date part of the range, so each end is inclusive. The CASE
        /// turns a missing PickingBonus row into 'N'. Ordering by sticker and then picker guid
        /// keeps all of a picker's rows together, which the grouping loop in Handle depends on.
        /// </summary>
        private const String Query = "SELECT PTL_PKR_GUID PickerGuid, PTL_DATE Date, " +
                                          "  PTL_TIME_MINUTES TimeInMinutes, " +
                                          "  PTL_WEIGHT 'Weight', " +
                                          "  PTL_VALUE PickingValue, " +
                                          "  PTL_BONUS_VALUE PickingBonusValue, " +
                                          "  CASE WHEN PBO_BONUS is NULL THEN 'N' ELSE PBO_BONUS END Bonus" +
                                          "  FROM PickingTotal INNER JOIN Picker on PKR_GUID = PTL_PKR_GUID" +
                                          "  left join PickingBonus on PBO_PKR_GUID = PTL_PKR_GUID AND PBO_DATE = PTL_DATE" +
                                          "  WHERE PTL_DATE >= ? AND PTL_DATE <= ?" +
                                          "  ORDER BY PKR_STICKER ASC, PKR_GUID";

        public GenerateWagesRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GenerateWagesResponse Handle(GenerateWagesRequest request)
        {
            List<Wage> wages = new List<Wage>();

            List<WagesRecord> bwRecords = Database.Query<WagesRecord>(Query, request.FromDate.Date, request.ToDate.Date);

            // With no rows it returns early without fetching pickers or work types, and Wages is
            // an empty list rather than null.
            if (bwRecords == null || bwRecords.Count == 0)
            {
                return new GenerateWagesResponse() { FromDate = request.FromDate.ToShortDateString(), ToDate = request.ToDate.ToShortDateString(),  Wages = wages };
            }

            // ActiveOnly = false, so rows that belong to inactive pickers still find their picker.
            List<PickerData> pickers = Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest() { ActiveOnly = false }).Pickers;
            // ToDictionary throws if two pickers share a Guid; the same holds for work types
            // below.
            Dictionary<Guid, PickerData> pickersDict = pickers.ToDictionary((pd) => pd.Guid);

            List<WorkTypeData> workTypes = Execute<GetWorkTypesRequest, GetWorkTypesResponse>(new GetWorkTypesRequest()).WorkTypes;
            Dictionary<Guid, WorkTypeData> workTypesDict = workTypes.ToDictionary((wkt) => wkt.Guid);


            Wage currentWage = null;
            foreach (WagesRecord record in bwRecords)
            {

                PickerData picker;
                // A row whose picker guid is not in the dictionary is skipped and adds nothing.
                if (pickersDict.TryGetValue(record.PickerGuid, out picker))
                {

                    // A picker with no work type counts as a picking worker; a picker whose work
                    // type has any other type is left out entirely.
                    if (picker.WorkTypeGuid != null && workTypesDict[picker.WorkTypeGuid.Value].Type != WorkTypeType.Picking)
                    {
                        continue;               // not for non workers
                    }



                    // A new Wage starts whenever the picker guid changes, so rows merge only
                    // because the query keeps each picker's rows adjacent. Example: rows A, A, B
                    // give two wages, with A holding two days summed.
                    if (currentWage == null || currentWage.PickerGuid != record.PickerGuid)
                    {
                        currentWage = new Wage();
                        wages.Add(currentWage);

                        currentWage.PickerForename = picker.Forename;
                        currentWage.PickerSticker = picker.Sticker;
                        currentWage.PickerSurname = picker.Surname;
                        currentWage.PickerGuid = picker.Guid;

                        // WorkType stays null when the picker has no work type or has Guid.Empty.
                        if ((picker.WorkTypeGuid != null && picker.WorkTypeGuid != Guid.Empty) && workTypes.Count > 0)
                        {
                            currentWage.WorkType = workTypes.FirstOrDefault((wkt) => wkt.Guid == picker.WorkTypeGuid);
                        }
                    }

                    // A bonus day adds only to BonusWeight and BonusValue, using
                    // PickingBonusValue; that row's PickingValue is not used.
                    if (record.HasBonus == true) // If its a bonus change the method to bonus fields
                    {
                        
                            currentWage.BonusWeight += record.Weight;
                            currentWage.BonusValue += record.PickingBonusValue;
                        
                    }
                    else
                    {
                        
                            currentWage.Weight += record.Weight;
                            currentWage.Value += record.PickingValue;
                        
                    }

                    currentWage.TimeInMinutes += record.TimeInMinutes;


                }

            }

            // This pass runs only after every row is summed, because the calculation needs each
            // picker's total minutes for the whole range.
            foreach (Wage w in wages)
            {
                var t = WeightExtensions.DoCalculations(w.WorkType, w.TimeInMinutes);
                w.OvertimeMinutes = t.Item1;
                w.OrdinaryMinutes = t.Item2;
                w.CalculatedPay = t.Item3;
            }


            return new GenerateWagesResponse() { FromDate = request.FromDate.ToShortDateString(), ToDate = request.ToDate.ToShortDateString(), Wages = wages};

        }
       

        /// <summary>
        /// One row of Query, filled by column alias.
        /// </summary>
        public class WagesRecord {

            public DateTime Date { get; set; }
            public  Guid  PickerGuid  { get; set; }
            public decimal Weight { get; set; }
            public decimal PickingValue { get; set; }

            public decimal PickingBonusValue { get; set; }
            public int TimeInMinutes { get; set; }

            public String Bonus { get; set; }

            /// <summary>
            /// Only the exact string "Y" counts as a bonus; the query's 'N' default and any other
            /// value mean no bonus.
            /// </summary>
            public bool HasBonus
            { get { return Bonus == "Y"; } }

        }

    }

}
