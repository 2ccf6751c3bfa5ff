/*
 * Carries the estimate totals per date and category, whose WeightPerTonne holds a total weight,
 * and the customer forecasts in the range.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;

namespace ValreTra.FarmManager.Planning.Service
{
    public class GetForecastResponse : Response
    {
        public List<HouseEstimate> Totals { get; set; }
        public List<ContactForecast> ContactForecasts { get; set; }
    }
}
