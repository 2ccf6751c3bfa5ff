/*
 * Returns at most 100 pay periods, newest start date first. Older periods are not returned.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadPayPeriodsRequestHandler : DatabaseRequestHandler<LoadPayPeriodsRequest, LoadPayPeriodsResponse>
    {
        /// <summary>
        /// LIMIT keeps the list to the 100 most recent periods by PPD_START_DATE.
        /// </summary>
        private readonly string query = "SELECT * FROM PayPeriod ORDER BY PPD_START_DATE DESC LIMIT 100";

        public LoadPayPeriodsRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override LoadPayPeriodsResponse Handle(LoadPayPeriodsRequest request)
        {
            return new LoadPayPeriodsResponse(Database.Query<PayPeriodData>(query));
        }
    }
}
