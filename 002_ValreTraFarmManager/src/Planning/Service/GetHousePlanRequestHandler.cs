/*
 * Assembles one house's plan for a date range: its daily totals in date order, each with its
 * cycle, the cycle's crop plan where one is found, and the estimates for that cycle and date. Crop
 * plans are loaded once for all cycles, each distinct cycle is loaded once, and the estimates come
 * from one query that is then split across the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Planning.Data;

namespace ValreTra.FarmManager.Planning.Service
{
    /// <summary>
    /// Loads a house's daily totals with their cycles, crop plans and estimates by grade.
    /// </summary>
    public class GetHousePlanRequestHandler : DatabaseRequestHandler<GetHousePlanRequest, GetHousePlanResponse>
    {
        public GetHousePlanRequestHandler(IDatabase database)
            : base(database)
        {
            ReadOnly = true;
        }

        public override GetHousePlanResponse Handle(GetHousePlanRequest request)
        {
            // Keyed by plan Guid so each cycle's CropPlanGuid can be resolved; ToDictionary throws
            // if two plans share a Guid.
            var cropPlans = Execute<GetCropPlansRequest, GetCropPlansResponse>(new GetCropPlansRequest()).Plans.
                ToDictionary(p => p.Guid);

            var totals = Database.Query<HouseTotalData>("SELECT * FROM HouseTotal WHERE HTL_HSE_GUID=? AND HTL_DATE >=? AND HTL_DATE<=? order by htl_date asc", request.HouseGuid, request.FromDate,
                                                      request.ToDate).ToList();

            var cycles = new Dictionary<Guid, HouseCycleData>();
            if (totals.Count > 0)
            {
                foreach (var guid in totals.Select(htl => htl.HouseCycleGuid).Distinct())
                {
                    var cycle = Database.Get<HouseCycleData>(guid);

                    cycles[guid] = cycle;

                    // A cycle with no plan Guid, or whose plan is not among the loaded plans,
                    // keeps its CropPlan unset but still goes in the lookup.
                    if (cycle.CropPlanGuid == null) continue;

                    CropPlan cp;
                    if (!cropPlans.TryGetValue(cycle.CropPlanGuid.Value, out cp)) continue;

                    cycle.CropPlan = cp;
                }

                foreach (var htl in totals)
                {
                    // Every total's cycle Guid was added above, so this lookup cannot miss.
                    htl.Cycle = cycles[htl.HouseCycleGuid];
                }
            }

            // Each day's estimates by grade, matched to the day's total by cycle and date.
            var estimates = Database.Query<HouseEstimate>("SELECT * FROM HouseEstimate WHERE HST_HSE_GUID=? AND HST_DATE >=? AND HST_DATE<=? order by HST_DATE", request.HouseGuid, request.FromDate,
                                                          request.ToDate);

            foreach (var htl in totals)
            {
                // The whole estimate list is filtered for each total, so the work grows with
                // totals times estimates; dates must match exactly, time included.
                htl.Estimates = estimates.Where(e => e.HouseCycleGuid == htl.HouseCycleGuid && e.Date == htl.Date).ToList();

                foreach (var estimate in htl.Estimates)
                {
                    estimate.Cycle = htl.Cycle;
                }
            }

            return new GetHousePlanResponse { HouseTotals = totals };
        }
    }
}
