using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Planning.Service
{
    /// <summary>
    /// Estimates carry their Cycle; Actuals is never filled by the shown handler.
    /// </summary>
    public class GetHouseEstimatesResponse: Response
    {
        public List<HouseEstimate> Estimates { get; set; }
        public List<HouseEstimate> Actuals { get; set; }

    }
}
