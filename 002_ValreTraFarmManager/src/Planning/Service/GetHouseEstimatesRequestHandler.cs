using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Planning.Service
{
    /// <summary>
    /// Loads estimates in the date range for cycles not marked deleted, and attaches each one's
    /// cycle.
    /// </summary>
    public class GetHouseEstimatesRequestHandler : DatabaseRequestHandler<GetHouseEstimatesRequest, GetHouseEstimatesResponse>
    {
        public GetHouseEstimatesRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GetHouseEstimatesResponse Handle(GetHouseEstimatesRequest request)
        {
            var estimates = Database.Query<HouseEstimate>(
                "SELECT HouseEstimate.* FROM HouseEstimate INNER JOIN HouseCycle ON HCY_GUID=HST_HCY_GUID where HST_DATE>=? and HST_DATE<=? AND (HCY_IS_DELETED IS NULL OR HCY_IS_DELETED <> ?) ",
                request.FromDate.Date, request.ToDate.Date, "Y");

            // Caches cycles, so each cycle is loaded once however many estimates share it.
            var cycles = new Dictionary<Guid, HouseCycleData>();

            foreach (var estimate in estimates)
            {
                HouseCycleData cycle;
                if (!cycles.TryGetValue(estimate.HouseCycleGuid, out cycle))
                {
                    cycle = Database.Get<HouseCycleData>(estimate.HouseCycleGuid);
                    cycles[estimate.HouseCycleGuid] = cycle;
                }

                estimate.Cycle = cycle;

            }
            // Actuals is always empty here.
            return new GetHouseEstimatesResponse {Estimates = estimates, Actuals = new List<HouseEstimate>()};
        }
    }
}
