/*
 * Computes yield-per-tonne statistics for house cycles that ended in the twelve months before a
 * given date, once per flush number and once for whole cycles. Handle turns each summed pick
 * weight into weight divided by compost weight and files it into FlushPerformace lists for the
 * year, six months, three months, fortnight and week, keeping each house's latest value as the
 * current figure. BuildTotal repeats this with whole-cycle sums, and CalcualateAverages runs last
 * on each object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetCyclePerformanceRequest : Request
    {
        public GetCyclePerformanceRequest(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; private set; }
    }

    public class GetCyclePerformanceRequestHandler : DatabaseRequestHandler<GetCyclePerformanceRequest, GetCyclePerformanceResponse>
    {
        /// <summary>
        /// One row per cycle and flush with the HouseTotal weights summed, limited to cycles ending
        /// strictly after the bound date with positive compost weight and not marked deleted.
        /// Ordering by end date puts each house's newest cycle last.
        /// </summary>
        private const string GetLastCyclesSql
            = "SELECT" +
              " HCY_HSE_GUID HouseGuid" +
              ", HCY_END_DATE EndDate" +
              ", HCY_COMPOST_WEIGHT CompostWeight" +
              ", HTL_FLUSH Flush" +
              ", SUM(HTL_WEIGHT) Weight" +
              " FROM HouseCycle" +
              " INNER JOIN HouseTotal on HTL_HCY_GUID = HCY_GUID" +
              " WHERE date(HCY_END_DATE) > date(?) AND +HCY_COMPOST_WEIGHT > 0" +
              " AND ( HCY_IS_DELETED IS NULL OR HCY_IS_DELETED <> 'Y') " +
              " GROUP BY HCY_HSE_GUID, HCY_GUID, HCY_END_DATE, HCY_COMPOST_WEIGHT, HTL_FLUSH " +
              " ORDER BY HCY_END_DATE ";

        /// <summary>
        /// Same filter as the per-flush query but grouped without HTL_FLUSH, so each row is a
        /// cycle's whole picked weight.
        /// </summary>
        private const string GetLastCyclesTotalsSql
            = "SELECT" +
              " HCY_HSE_GUID HouseGuid" +
              ", HCY_END_DATE EndDate" +
              ", HCY_COMPOST_WEIGHT CompostWeight" +
              ", SUM(HTL_WEIGHT) Weight" +
              " FROM HouseCycle" +
              " INNER JOIN HouseTotal on HTL_HCY_GUID = HCY_GUID" +
              " WHERE date(HCY_END_DATE) > date(?) AND +HCY_COMPOST_WEIGHT > 0" +
              " AND ( HCY_IS_DELETED IS NULL OR HCY_IS_DELETED <> 'Y') " +
              " GROUP BY HCY_HSE_GUID, HCY_GUID, HCY_END_DATE, HCY_COMPOST_WEIGHT " +
              " ORDER BY HCY_END_DATE ";

        public GetCyclePerformanceRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GetCyclePerformanceResponse Handle(GetCyclePerformanceRequest request)
        {
            var houseTotals = new Dictionary<int, Dictionary<Guid, decimal>>();
            var performances = new List<FlushPerformace>();
            var performancesByFlush = new Dictionary<int, FlushPerformace>();
            var total = new FlushPerformace(0);
            // The lower bound is twelve months before the request's date with the time removed;
            // rows whose summed weight is zero are dropped so they add no zero yields to any
            // average.
            var cycles = Database.Query<FlushTotal>(GetLastCyclesSql, request.Date.Date.AddMonths(-12)).Where(c => c.Weight > 0).ToList();
            // With no rows the flush list is empty and the total is returned without BuildTotal,
            // so every average stays 0.
            if (cycles.Count == 0)
            {
                return new GetCyclePerformanceResponse(performances, total);
            }
            // Window starts, all measured back from the request date at midnight; a cycle ending
            // 10 days earlier passes the six-month, three-month and fourteen-day marks but not the
            // seven-day one.
            var sixMonthMark = request.Date.Date.AddMonths(-6);
            var threeMonthMark = request.Date.Date.AddMonths(-3);
            var last7DaysMark = request.Date.Date.AddDays(-7);
            var last14DaysMark = request.Date.Date.AddDays(-14);
            foreach (var cycle in cycles)
            {
                var ypt = cycle.TotalYieldPerTonne;
                FlushPerformace perf;
                // The first row for a flush number creates its FlushPerformace and its per-house
                // map; performances keeps first-seen order, which follows end date rather than
                // flush number.
                if (!performancesByFlush.TryGetValue(cycle.Flush, out perf))
                {
                    perf = new FlushPerformace(cycle.Flush);
                    performances.Add(perf);
                    performancesByFlush[cycle.Flush] = perf;
                    houseTotals[cycle.Flush] = new Dictionary<Guid, decimal>();
                }

                AddValues(perf, ypt, cycle, sixMonthMark, threeMonthMark, last7DaysMark, last14DaysMark);
                // Later rows overwrite earlier ones for the same house, so with the end-date
                // ordering the map ends up holding each house's most recent cycle yield for this
                // flush.
                houseTotals[perf.Flush][cycle.HouseGuid] = ypt;
            }

            foreach (var p in performances)
            {
                Dictionary<Guid, decimal> d;
                if (houseTotals.TryGetValue(p.Flush, out d) && d.Count>0)
                {
                    // CurrentValues gets one value per house, so CurrentAverage weights houses
                    // equally instead of weighting busy houses by their cycle count.
                    p.CurrentValues.AddRange(d.Values);
                }
               
                p.CalcualateAverages();
            }

            BuildTotal(request, total, sixMonthMark, threeMonthMark, last7DaysMark, last14DaysMark);
            return new GetCyclePerformanceResponse(performances,total);
        }

        /// <summary>
        /// Fills the total the same way as Handle, but from its own whole-cycle query with the same
        /// twelve-month bound; a house's last row in end-date order becomes its current value.
        /// </summary>
        private void BuildTotal(GetCyclePerformanceRequest request, FlushPerformace total, DateTime sixMonthMark, DateTime threeMonthMark, DateTime last7DaysMark, DateTime last14DaysMark)
        {
            var houseTotals = new Dictionary<Guid, decimal>();
            var cycles = Database.Query<FlushTotal>(GetLastCyclesTotalsSql, request.Date.Date.AddMonths(-12)).Where(c => c.Weight > 0).ToList();
            
            foreach (var cycle in cycles)
            {
                var ypt = cycle.TotalYieldPerTonne;

                AddValues(total, ypt, cycle, sixMonthMark, threeMonthMark, last7DaysMark, last14DaysMark);
                houseTotals[cycle.HouseGuid] = ypt;
            }

            total.CurrentValues.AddRange(houseTotals.Values);
            total.CalcualateAverages();
        }

        /// <summary>
        /// Every value enters the year list; each shorter window adds it again when the end date is
        /// on or after that window's mark, so one cycle can count in all five lists.
        /// </summary>
        private static void AddValues(FlushPerformace flush, decimal ypt, FlushTotal houseCycleData, DateTime sixMonthMark, DateTime threeMonthMark, DateTime last7DaysMark, DateTime last14DaysMark)
        {
            flush.YearValues.Add(ypt);
            if (houseCycleData.EndDate >= sixMonthMark)
            {
                flush.SixMonthValues.Add(ypt);
            }

            if (houseCycleData.EndDate >= threeMonthMark)
            {
                flush.ThreeMonthValues.Add(ypt);
            }

            if (houseCycleData.EndDate >= last7DaysMark)
            {
                flush.WeekValues.Add(ypt);
            }

            if (houseCycleData.EndDate >= last14DaysMark)
            {
                flush.FortnightValues.Add(ypt);
            }
        }
    }

    public class FlushTotal
    {
        public Guid HouseGuid { get; set; }

        public DateTime EndDate { get; set; }

        public decimal CompostWeight { get; set; }

        public int Flush { get; set; }

        public decimal Weight { get; set; }

        /// <summary>
        /// Weight over compost weight: for example, 1500 picked on 10 of compost gives 150. Returns
        /// 0 when compost weight is not positive, which avoids division by zero.
        /// </summary>
        public decimal TotalYieldPerTonne
        {
            get { return CompostWeight > 0 ? (Weight / CompostWeight) : 0; }
        }
    }

    public class GetCyclePerformanceResponse : Response
    {
        public GetCyclePerformanceResponse(List<FlushPerformace> flushes, FlushPerformace total)
        {
            Flushes = flushes;
            Total = total;
        }

        public List<FlushPerformace> Flushes { get; private set; }

        public FlushPerformace Total { get; private set; }
    }

    /// <summary>
    /// Collects yield values per time window for one flush number (0 for the total) and holds the
    /// averages derived from them; the lists start empty.
    /// </summary>
    public class FlushPerformace
    {
        public FlushPerformace(int flush)
        {
            Flush = flush;
            YearValues = new List<decimal>();
            SixMonthValues = new List<decimal>();
            ThreeMonthValues = new List<decimal>();
            FortnightValues = new List<decimal>();
            WeekValues = new List<decimal>();
            CurrentValues = new List<decimal>();
        }

        public int Flush { get; private set; }
        public List<decimal> YearValues { get; private set; }
        public List<decimal> SixMonthValues { get; private set; }
        public List<decimal> ThreeMonthValues { get; private set; }
        public List<decimal> FortnightValues { get; private set; }
        public List<decimal> WeekValues { get; private set; }
        public List<decimal> CurrentValues { get; private set; }

        public decimal TwelveMonthAverage { get; private set; }
        public decimal SixMonthAverage { get; private set; }
        public decimal ThreeMonthAverage { get; private set; }
        public decimal CurrentAverage { get; private set; }
        public decimal LastWeekAverage { get; private set; }
        public decimal LastFortnightAverage { get; private set; }

        /// <summary>
        /// Each average is the mean of its list, and an empty list leaves that average unchanged,
        /// which is 0 on a new object. For example, year values 120 and 180 give a twelve-month
        /// average of 150.
        /// </summary>
        public void CalcualateAverages()
        {
            if (YearValues != null && YearValues.Count > 0)
            {
                TwelveMonthAverage = YearValues.Average();
            }

            if (SixMonthValues != null && SixMonthValues.Count > 0)
            {
                SixMonthAverage = SixMonthValues.Average();
            }

            if (ThreeMonthValues != null && ThreeMonthValues.Count > 0)
            {
                ThreeMonthAverage = ThreeMonthValues.Average();
            }

            if (FortnightValues != null && FortnightValues.Count > 0)
            {
                LastFortnightAverage = FortnightValues.Average();
            }

            if (WeekValues != null && WeekValues.Count > 0)
            {
                LastWeekAverage = WeekValues.Average();
            }

            if (CurrentValues != null && CurrentValues.Count > 0)
            {
                CurrentAverage = CurrentValues.Average();
            }
        }
    }
}
