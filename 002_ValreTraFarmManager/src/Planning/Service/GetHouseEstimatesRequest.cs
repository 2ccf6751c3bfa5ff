/*
 * Date range for house estimates; the handler uses only the date parts and includes both ends.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Planning.Service
{
    public class GetHouseEstimatesRequest : Request
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
