using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Planning.Service
{
    /// <summary>
    /// Estimates and Actuals carry their Cycle; Actuals are the picked weights by system product.
    /// </summary>
    public class GetHouseEstimatesResponse: Response
    {
        public List<HouseEstimate> Estimates { get; set; }
        public List<HouseEstimate> Actuals { get; set; }

    }
}
