/*
 * Gathers the dashboard figures for one day. Handle runs four independent query groups, for
 * devices, houses, attendance and picking rates, and packs the four lists into one DashboardData.
 * Each group queries with the day's date part. The house and device groups then run extra queries
 * for each row to fill in cycle, flush and weight totals. ProductWeight and FlushStats are the row
 * shapes for those follow-up queries.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetDashboardDataRequestHandler : DatabaseRequestHandler<GetDashboardDataRequest, GetDashboardDataResponse>
    {
        public GetDashboardDataRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetDashboardDataResponse Handle(GetDashboardDataRequest request)
        {
            // The four calls share no state, so their order does not change the result.
            List<DeviceStats> deviceStats = GetDeviceStats(request.Date);
            List<HouseStats> houseStats = GetHouseStats(request.Date);
            List<AttendanceStats> attendanceStats = GetAttendanceStats(request.Date);
            List<PickingRateStats> pickingRateStats = GetPickingRateStats(request.Date);

            return new GetDashboardDataResponse() { Data = new DashboardData() { DeviceStats = deviceStats, HouseStats = houseStats, AttendanceStats = attendanceStats, PickingRateStats = pickingRateStats } };
        }

     
        #region Stats
        /// <summary>
        /// Builds per-team weight statistics in two passes and merges them by team name.
        /// </summary>
        private List<PickingRateStats> GetPickingRateStats(DateTime date)
        {


            // First pass: the maximum, minimum and average daily weight per team, counting only
            // rows with positive weight. Pickers without a team are grouped under the empty
            // string.
            String weightQuery = "SELECT coalesce(PKR_TEAM , '') [Team], MAX(PTL_WEIGHT) [MaxWeight], MIN(PTL_WEIGHT) [MinWeight], AVG(PTL_WEIGHT) [AverageWeight] " +
                                       " FROM PickingTotal INNER JOIN Picker ON PKR_GUID = PTL_PKR_GUID " + 
                                       " WHERE PTL_DATE = ? AND +PTL_WEIGHT>0 GROUP BY coalesce(PKR_TEAM , '') ";
            List<PickingRateStats> statsData = Database.Query<PickingRateStats>(weightQuery, date.Date);

            // Second pass: per-minute rates, limited to rows with positive minutes and positive
            // weight, so the division never has zero minutes.
            String weightPerMinuteQuery = "SELECT coalesce(PKR_TEAM , '') [Team], MAX(PTL_WEIGHT/PTL_TIME_MINUTES) [MaxWeightPerMinute], MIN(PTL_WEIGHT/PTL_TIME_MINUTES) [MinWeightPerMinute], AVG(PTL_WEIGHT/PTL_TIME_MINUTES) [AverageWeightPerMinute] " +
                              " FROM PickingTotal INNER JOIN Picker on PKR_GUID = PTL_PKR_GUID " +
                                       " WHERE PTL_DATE = ? " +
                                       " AND  +PTL_TIME_MINUTES > 0 AND +PTL_WEIGHT > 0 " +
                                       " GROUP BY coalesce(PKR_TEAM , '') ";
            // The callback form of Query merges each rate row into the team row already built by
            // the first pass, or appends it when that team has no first-pass row.
            Database.Query<PickingRateStats>(weightPerMinuteQuery, (prt) =>
            {
                // String.Equals here is an ordinal, case-sensitive comparison of team names.
                PickingRateStats stat = statsData.FirstOrDefault((r) => String.Equals(r.Team, prt.Team));
                if (stat != null)
                {
                    stat.AverageWeightPerMinute = prt.AverageWeightPerMinute;
                    stat.MinWeightPerMinute = prt.MinWeightPerMinute;
                    stat.MaxWeightPerMinute = prt.MaxWeightPerMinute;
                }
                else
                {
                    statsData.Add(prt);
                }
            }, date.Date);

            // Sorting happens before the renaming, so the empty team sorts first and keeps that
            // place after it is shown as "No Team".
            List<PickingRateStats> sortedList = statsData.OrderBy((p) => p.Team).ToList();


            foreach(PickingRateStats s in sortedList)
            {
                // Whitespace-only team names are renamed as well as empty ones.
                if(String.IsNullOrWhiteSpace(s.Team))
                {
                    s.Team = "No Team";
                }
            }

            return sortedList;
        }

        /// <summary>
        /// One row per picker who logged time that day: earliest start, latest end and total
        /// minutes, ordered by sticker.
        /// </summary>
        private List<AttendanceStats> GetAttendanceStats(DateTime date)
        {
            return Database.Query<AttendanceStats>("SELECT PKR_STICKER [Sticker], PKR_NAME [Name], PKR_SURNAME [Surname], MIN(TMS_STARTTIME) [StartTime], MAX(TMS_ENDTIME) [EndTime], SUM(TMS_TOTAL) TotalMinutes" +
                                                    "  FROM Time " +
                                                    "\tinner join Picker on PKR_GUID=TMS_PKR_GUID"  +
                                                    " WHERE TMS_DATE =?" +
                                                    "GROUP BY PKR_STICKER, PKR_NAME, PKR_SURNAME ORDER BY PKR_STICKER", date.Date);
        }

        /// <summary>
        /// Lists each house that has a total on the day, then fills in cycle and flush figures with
        /// two more queries per house.
        /// </summary>
        private List<HouseStats> GetHouseStats(DateTime date)
        {
            List<HouseStats> houses = Database.Query<HouseStats>(
                                                           "SELECT HTL_GUID[TotalGuid], HTL_DATE [Date], HCY_GUID [CycleGuid], HCY_FILL_DATE [FillDate], HSE_GUID [Guid], HSE_NAME [Name], HCY_COMPOST_WEIGHT [CompostWeight], HCY_AREA [Area], HTL_WEIGHT [Weight], HTL_FLUSH [Flush] " +
                                                           " FROM HouseTotal " +
                                                           "\tINNER JOIN House ON HTL_HSE_GUID = HSE_GUID " +
                                                           "\tINNER JOIN HouseCycle ON HTL_HCY_GUID = HCY_GUID " +
                                                           " WHERE HTL_DATE = ? ORDER BY HSE_NAME", date.Date);

            foreach (HouseStats h in houses)
            {
                // Counts the rows and sums the weight of this cycle's current flush up to and
                // including the day. Example: rows for flush 2 on three earlier days plus this day
                // give DaysOfFlush 4.
                FlushStats flushStats = Database.Query<FlushStats>("SELECT COUNT(*) [DaysOfFlush], SUM(HTL_WEIGHT) [FlushWeight] FROM HouseTotal WHERE HTL_HCY_GUID=? AND +HTL_FLUSH=? AND +HTL_DATE <= ? ", h.CycleGuid, h.Flush, date.Date).FirstOrDefault();
                // Weight of the whole cycle, whatever the date or flush; a null sum becomes 0.
                h.WeightOfCycle = Database.ExecuteScalar<Decimal?>("SELECT SUM(HTL_WEIGHT) FROM HouseTotal WHERE HTL_HCY_GUID=?" , h.CycleGuid).GetValueOrDefault();

                // When no row comes back, DayOfFlush and FlushWeight keep their default values.
                if (flushStats != null)
                {
                    h.DayOfFlush = flushStats.DaysOfFlush;
                    h.FlushWeight = flushStats.FlushWeight;
                }
            }
            return houses;
        }

        /// <summary>
        /// Lists each device that recorded picking on the day, with its first created and last
        /// updated times; DATE() on both sides ignores the time of day.
        /// </summary>
        private List<DeviceStats> GetDeviceStats(DateTime date)
        {
            List<DeviceStats> devices = Database.Query<DeviceStats>("SELECT DEV_GUID Guid, DEV_NAME Name, MIN(PRE_CREATED_TIME) StartTime, MAX(PRE_UPDATED_TIME) EndTime" + 
                                                                       "  FROM PickingRecord" + 
                                                                       "  INNER JOIN Device on DEV_GUID = PRE_DEV_GUID" +
                                                                       "  WHERE DATE(PRE_DATE) =DATE(?)" +
                                                                       "  GROUP BY DEV_NAME, DEV_GUID ORDER BY DEV_NAME", date.Date);
            foreach (DeviceStats deviceStats in devices)
            {
                List<ProductWeight> pws = Database.Query<ProductWeight>("SELECT PRE_PRA_GUID Product, PRA_WEIGHT Weight, SUM(PRE_QUANTITY) Quantity" +
                                                                           "  FROM PickingRecord" + 
                                                                           "  INNER JOIN ProductAudit on PRE_PRA_GUID = PRA_GUID" + 
                                                                           "  WHERE date(PRE_DATE) = DATE(?)" +
                                                                           " AND PRE_DEV_GUID = ?" +
                                                                           "  GROUP BY PRE_PRA_GUID, PRA_WEIGHT", date.Date, deviceStats.Guid);
                // Weight is the sum over products of weight times quantity. Example: 5 at 0.25
                // plus 10 at 1 gives 11.25.
                deviceStats.Weight = pws.Sum((p) => p.TotalWeight);
            }

            return devices;


        }
        #endregion

        #region Inner classes
        /// <summary>
        /// A row of the per-device product query; TotalWeight multiplies the product's weight by
        /// the summed quantity.
        /// </summary>
        public class ProductWeight
        {
            public Guid Product { get; set; }
            public decimal Weight { get; set; }
            public decimal Quantity { get; set; }

            public decimal TotalWeight { get { return Weight * Quantity; } }
        }

        /// <summary>
        /// A row of the flush query in GetHouseStats.
        /// </summary>
        public class FlushStats
        {
            public int DaysOfFlush { get; set; }
            public decimal FlushWeight { get; set; }
        }
        #endregion
    }
}
