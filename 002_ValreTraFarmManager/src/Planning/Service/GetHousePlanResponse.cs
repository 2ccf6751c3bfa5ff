/*
 * Returns the house's totals in date order, each with its cycle and that day's estimates attached.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Planning.Service
{
    public class GetHousePlanResponse : Response
    {
        public List<HouseTotalData> HouseTotals { get; set; }
    }
}
