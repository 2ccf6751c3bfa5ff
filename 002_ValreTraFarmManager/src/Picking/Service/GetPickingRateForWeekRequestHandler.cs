/*
 * Builds a weekly picking-rate table from two queries over FromDate to FromDate plus six days. One
 * gives each picker's daily picking totals (weight and minutes), and the other gives minutes on
 * work types whose type is not 'P'. Both feed one PickingRateWeek per picker, reached by a day
 * index 0 to 6. A picking row sets a day's time and weight, while a non-picking row adds to its
 * time. Totals are then refreshed and pickers sorted by sticker.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingRateForWeekRequestHandler : DatabaseRequestHandler<GetPickingRateForWeekRequest, GetPickingRateForWeekResponse>
    {
        /// <summary>
        /// Rows come out by sticker and then date; if two rows share a picker and day, the later
        /// one's time and weight replace the earlier one's.
        /// </summary>
        private const string sql = @"SELECT 
    PKR_GUID [PickerGuid], 
    PKR_STICKER [Sticker], 
    PKR_NAME [Name], 
    PKR_SURNAME [Surname],
    PTL_DATE [Date],
    PTL_WEIGHT [Weight],
    PTL_TIME_MINUTES [Time]
FROM PickingTotal 
	INNER JOIN Picker on PKR_GUID=PTL_PKR_GUID
WHERE 
	PTL_DATE >= ? AND PTL_DATE <= ?
ORDER BY PKR_STICKER, PTL_DATE";

        /// <summary>
        /// Minutes are summed per picker per day, and only positive totals count.
        /// </summary>
        private const string timesSql = @"SELECT 
    PKR_GUID [PickerGuid], 
    PKR_STICKER [Sticker], 
    PKR_NAME [Name], 
    PKR_SURNAME [Surname],
    TMS_DATE [Date], 
    SUM(TMS_TOTAL) [Minutes] 
FROM Picker
	INNER JOIN [Time] ON TMS_PKR_GUID=PKR_GUID 
	INNER JOIN WorkType ON TMS_WKT_GUID=WKT_GUID 
WHERE WKT_TYPE <> 'P' AND TMS_DATE >=? AND TMS_DATE <= ? AND TMS_TOTAL > 0
group by PKR_GUID, PKR_STICKER, PKR_NAME, PKR_SURNAME, TMS_DATE 
order by PKR_GUID, TMS_DATE";


        public GetPickingRateForWeekRequestHandler(IDatabase database) : base(database)
        {

        }

        public override GetPickingRateForWeekResponse Handle(GetPickingRateForWeekRequest request)
        {
            var queries = Database.Query<PickingRatePerDay>(sql, request.FromDate.Date, request.FromDate.AddDays(6).Date);
            var nonPickingTimes = Database.Query<NonPickingTime>(timesSql, request.FromDate.Date, request.FromDate.AddDays(6).Date);

            // Maps each date in the window to its column; with FromDate on the 3rd, the 3rd maps
            // to 0 and the 9th to 6. A query date outside these keys, or with a time part, makes
            // the lookup throw KeyNotFoundException.
            Dictionary<DateTime, int> days = new Dictionary<DateTime, int>();
            days[request.FromDate.Date] = 0;
            days[request.FromDate.AddDays(1).Date] = 1;
            days[request.FromDate.AddDays(2).Date] = 2;
            days[request.FromDate.AddDays(3).Date] = 3;
            days[request.FromDate.AddDays(4).Date] = 4;
            days[request.FromDate.AddDays(5).Date] = 5;
            days[request.FromDate.AddDays(6).Date] = 6;



            Dictionary<Guid, PickingRateWeek> picker = new Dictionary<Guid, PickingRateWeek>();

            List<PickingRateWeek> pickers = new List<PickingRateWeek>();

            // This loop must run before the non-picking one, because it assigns Time and would
            // wipe minutes already added; for example, 300 picking minutes then 60 non-picking
            // give 360.
            foreach (var q in queries)
            {
                PickingRateWeek pickingRateWeek;

                if (!picker.TryGetValue(q.PickerGuid, out pickingRateWeek))
                {
                    pickingRateWeek = new PickingRateWeek();
                    pickingRateWeek.PickerGuid = q.PickerGuid;
                    pickingRateWeek.PickerName = q.Name + " " + q.Surname;
                    pickingRateWeek.PickerSticker = q.Sticker;
                    pickers.Add(pickingRateWeek);
                    picker[q.PickerGuid] = pickingRateWeek;

                }

                var day = pickingRateWeek[days[q.Date]];
                day.Time = q.Time;
                day.Weight = q.Weight;
            }


            foreach (var q in nonPickingTimes)
            {
                PickingRateWeek pickingRateWeek;

                // A picker with only non-picking time still gets a row, with zero weight.
                if (!picker.TryGetValue(q.PickerGuid, out pickingRateWeek))
                {
                    pickingRateWeek = new PickingRateWeek();
                    pickingRateWeek.PickerGuid = q.PickerGuid;
                    pickingRateWeek.PickerName = q.Name + " " + q.Surname;
                    pickingRateWeek.PickerSticker = q.Sticker;
                    pickers.Add(pickingRateWeek);
                    picker[q.PickerGuid] = pickingRateWeek;
                }

                var day = pickingRateWeek[days[q.Date]];
                day.Time += q.Minutes;
            }


            // RefreshTotal runs only after every day has both its picking and non-picking figures.
            foreach (var r in pickers)
            {
                r.RefreshTotal();
            }

            // Stickers sort as text, so "10" comes before "9".
            pickers = pickers.OrderBy(r => r.PickerSticker).ToList();


            return new GetPickingRateForWeekResponse
            {
                PickingRates = pickers,
                Days = days
            };
        }
    }

    /// <summary>
    /// Row shape matching the aliases of the picking-totals query.
    /// </summary>
    public class PickingRatePerDay
    {
        public Guid PickerGuid { get; set; }
        public string Sticker { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public DateTime Date { get; set; }
        public decimal Weight { get; set; }
        public int Time { get; set; }
    }


    /// <summary>
    /// Row shape matching the aliases of the non-picking time query.
    /// </summary>
    public class NonPickingTime
    {
        public Guid PickerGuid { get; set; }
        public string Sticker { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public DateTime Date { get; set; }
        public int Minutes { get; set; }
    }


}
