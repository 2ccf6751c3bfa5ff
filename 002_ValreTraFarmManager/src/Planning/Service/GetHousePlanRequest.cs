/*
 * Names one house and a date range, fixed at construction; the plan handler compares the dates as
 * given, time of day included.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Planning.Service
{
    public class GetHousePlanRequest : Request
    {
        public Guid HouseGuid { get; private set; }
        public DateTime FromDate { get; private set; }
        public DateTime ToDate { get; private set; }

        public GetHousePlanRequest(Guid guid, DateTime fromDate, DateTime toDate)
        {
            HouseGuid = guid;
            FromDate = fromDate;
            ToDate = toDate;
        }
    }
}
