/*
 * Request for per-house totals between two dates; the handler uses only the date part, and both
 * ends are inclusive.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetHouseQuantitiesRequest : Request
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
