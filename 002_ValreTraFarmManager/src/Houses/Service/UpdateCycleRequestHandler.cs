/*
 * Overwrites a stored house cycle and records which synced columns changed. The cached
 * "HouseCycle" entry is removed first. The stored row is then read before Update, so the
 * comparison sees the old values; reading after the write would find nothing changed. A single
 * Low-priority update Change is filled with the Guid plus each compared column whose value
 * differs, and it is tracked only when at least one such column was added.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Caching;

namespace ValreTra.FarmManager.Houses.Service
{
    public class UpdateCycleRequestHandler : DatabaseRequestHandler<UpdateCycleRequest, UpdateCycleResponse>
    {
        private readonly IChangeTracker changeTracker;
        private readonly ICache cache;

        public UpdateCycleRequestHandler(IDatabase database, IChangeTracker changeTracker, ICache cache)
            : base(database)
        {
            this.changeTracker = changeTracker;
            this.cache = cache;
        }
        
        public override UpdateCycleResponse Handle(UpdateCycleRequest request)
        {
            cache.Remove("HouseCycle");
            HouseCycleData cycle = request.Cycle;
            HouseCycleData oldCycle = Database.Get<HouseCycleData>(cycle.Guid);
            Database.Update(cycle);

            Change change = new Change{ ChangeType = ChangeType.Update, Priority = ChangePriority.Low, TableName = "HouseCycle" };
            // The Guid is always the first entry, which is why a count above one means a real
            // change.
            change.Changes.Add("HCY_GUID",cycle.Guid);

            // Only these twelve properties are compared; other edits are saved by Update but not
            // tracked. Example: if only Area moves from 400 to 420, Changes holds HCY_GUID and
            // HCY_AREA = 420.
            if(cycle.FillDate != oldCycle.FillDate)
            {
                change.Changes.Add("HCY_FILL_DATE",cycle.FillDate);
            }

            if (cycle.BreakDate != oldCycle.BreakDate)
            {
                change.Changes.Add("HCY_BREAK_DATE",cycle.BreakDate);
            }

            if (cycle.Area != oldCycle.Area)
            {
                change.Changes.Add("HCY_AREA", cycle.Area);
            }

            if(cycle.CompostWeight != oldCycle.CompostWeight)
            {
                change.Changes.Add("HCY_COMPOST_WEIGHT", cycle.CompostWeight);
            }

            if(cycle.EndDate != oldCycle.EndDate)
            {
                change.Changes.Add("HCY_END_DATE", cycle.EndDate);
            }

            if(cycle.CompostSupplier != oldCycle.CompostSupplier)
            {
                change.Changes.Add("HCY_COMPOST_SUP_GUID", cycle.CompostSupplier);
            }

            if (cycle.CompostHasSupplement != oldCycle.CompostHasSupplement)
            {
                change.Changes.Add("HCY_COMPOST_SUPPLEMENT", cycle.CompostHasSupplement);
            }

            // Spawn is sent under the column name HCY_COMPOST_SPAWN.
            if (cycle.Spawn != oldCycle.Spawn)
            {
                change.Changes.Add("HCY_COMPOST_SPAWN", cycle.Spawn);
            }

            if (cycle.Notes != oldCycle.Notes)
            {
                change.Changes.Add("HCY_NOTES", cycle.Notes);
            }

            if (cycle.CasingSupplier != oldCycle.CasingSupplier)
            {
                change.Changes.Add("HCY_CASING_SUP_GUID", cycle.CasingSupplier);
            }
            
            if (cycle.Moisture != oldCycle.Moisture)
            {
                change.Changes.Add("HCY_MOISTURE", cycle.Moisture);
            }

            // String.Equals is ordinal and case-sensitive, so a change in letter case alone is
            // tracked.
            if(!String.Equals(cycle.Type, oldCycle.Type))
            {
                change.Changes.Add("HCY_TYPE", cycle.Type);
            }

            //no need to send update if nothing changed except the guid
            if (change.Changes.Count > 1)
            {
                changeTracker.Track(change);
            }
                
            return new UpdateCycleResponse();
        }
    }
}
