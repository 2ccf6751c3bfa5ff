/*
 * Lists every reference period found in PayPeriod, one row for each distinct PPD_REFERENCE_PERIOD,
 * with the highest number first.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Entities;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadReferencePeriodsRequestHandler : DatabaseRequestHandler<LoadReferencePeriodsRequest, LoadReferencePeriodsResponse>
    {
        /// <summary>
        /// COUNT(1) counts the pay periods in each group, and the date span runs from the earliest
        /// start to the latest end. For example, periods covering days 1–7 and 8–14 under reference
        /// 3 give Id 3, WeekCount 2, FromDate day 1 and ToDate day 14.
        /// </summary>
        private const string query = " SELECT PPD_REFERENCE_PERIOD Id, COUNT(1) WeekCount, Min(PPD_START_DATE) FromDate, Max(PPD_END_DATE) ToDate " +
                                    " FROM PayPeriod " +
                                    " GROUP BY PPD_REFERENCE_PERIOD ORDER BY PPD_REFERENCE_PERIOD DESC";


        public LoadReferencePeriodsRequestHandler(IDatabase database) : base(database)
        {
            this.ReadOnly = true;
        }

        public override LoadReferencePeriodsResponse Handle(LoadReferencePeriodsRequest request)
        {
            return new LoadReferencePeriodsResponse
            {
                ReferencePeriods = Database.Query<ReferencePeriod>(query)
            };
        }
    }
}
