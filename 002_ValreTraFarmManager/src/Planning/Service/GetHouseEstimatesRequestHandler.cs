using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Planning.Service
{
    /// <summary>
    /// Loads estimates and picked actuals in the date range for cycles not marked deleted, and
    /// attaches each one's cycle.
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
            // Actuals are what was picked in each house on each day, by the products' system code,
            // given per tonne of compost, or per metre when the cycle has no compost weight, so
            // that per tonne times compost plus per metre times area gives the weight back, as for
            // the estimates. Example: 500 picked from 20 tonnes gives 25 per tonne; with no compost
            // weight, 500 on 250 metres gives 2 per metre.
            var picked = Database.Query<PickedWeight>(
                "SELECT HTL_HSE_GUID HouseGuid, HTL_HCY_GUID HouseCycleGuid, HTL_DATE [Date], PRD_SYSTEM_CODE [Type], SUM(HTD_QUANTITY * PRA_WEIGHT) [Weight] FROM HouseTotalDetail " +
                " INNER JOIN HouseTotal ON HTL_GUID = HTD_HTL_GUID " +
                " INNER JOIN Product ON PRD_GUID = HTD_PRD_GUID " +
                " INNER JOIN ProductAudit ON PRA_GUID = HTD_PRA_GUID " +
                " INNER JOIN HouseCycle ON HCY_GUID = HTL_HCY_GUID " +
                " WHERE HTL_DATE>=? AND HTL_DATE<=? AND (HCY_IS_DELETED IS NULL OR HCY_IS_DELETED <> ?) " +
                " GROUP BY HTL_HSE_GUID, HTL_HCY_GUID, HTL_DATE, PRD_SYSTEM_CODE",
                request.FromDate.Date, request.ToDate.Date, "Y");

            var actuals = new List<HouseEstimate>();

            foreach (var p in picked)
            {
                HouseCycleData cycle;
                if (!cycles.TryGetValue(p.HouseCycleGuid, out cycle))
                {
                    cycle = Database.Get<HouseCycleData>(p.HouseCycleGuid);
                    cycles[p.HouseCycleGuid] = cycle;
                }

                var compostWeight = cycle.CompostWeight.GetValueOrDefault();

                actuals.Add(new HouseEstimate
                {
                    HouseGuid = p.HouseGuid,
                    HouseCycleGuid = p.HouseCycleGuid,
                    Date = p.Date,
                    Type = p.Type,
                    WeightPerTonne = compostWeight > 0 ? p.Weight / compostWeight : 0,
                    WeightPerMeter = compostWeight <= 0 && cycle.Area > 0 ? p.Weight / cycle.Area : 0,
                    Cycle = cycle
                });
            }

            return new GetHouseEstimatesResponse {Estimates = estimates, Actuals = actuals};
        }

        /// <summary>
        /// One house's picked weight of one system product on one day.
        /// </summary>
        private class PickedWeight
        {
            public Guid HouseGuid { get; set; }
            public Guid HouseCycleGuid { get; set; }
            public DateTime Date { get; set; }
            public string Type { get; set; }
            public decimal Weight { get; set; }
        }
    }
}
