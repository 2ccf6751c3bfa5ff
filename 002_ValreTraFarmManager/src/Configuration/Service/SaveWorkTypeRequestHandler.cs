/*
 * Saves one work type and then notifies the rest of the program. First it copies the Guid of the
 * attached NonPickingWorktype into NonPickingWorktypeGuid. It then inserts the row under a new
 * Guid, or updates it, and tracks a matching Change for sync. Next it removes the "WorkType" cache
 * entry that GetWorkTypesRequestHandler fills, and publishes WorkTypeUpdated. Inserts also record
 * the farm Guid taken from the farm service.
 */
using System;
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Events;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class SaveWorkTypeRequestHandler : DatabaseRequestHandler<SaveWorkTypeRequest, SaveWorkTypeResponse>
    {
        private readonly IChangeTracker tracker;
        private readonly IFarmService farmService;
        private readonly IEventAggregator aggregator;
        private readonly ICache cache;

        public SaveWorkTypeRequestHandler(IDatabase database, IChangeTracker tracker, IFarmService farmService, IEventAggregator aggregator, ICache cache) : base(database)
        {
            this.tracker = tracker;
            this.farmService = farmService;
            this.aggregator = aggregator;
            this.cache = cache;
            ReadOnly = false;
        }

        public override SaveWorkTypeResponse Handle(SaveWorkTypeRequest request)
        {
            var workType = request.WorkType;
            
            // When an object is attached and disagrees with the Guid, the object wins, because the
            // Guid is what goes into the tracked change. With no object attached, the Guid is left
            // as it is.
            if (workType.NonPickingWorktype != null)
		    {
		        // GetValueOrDefault turns a null Guid into Guid.Empty. So a null Guid beside an
		        // attached object with Guid G counts as different and becomes G.
		        if (workType.NonPickingWorktypeGuid.GetValueOrDefault(Guid.Empty) != workType.NonPickingWorktype.Guid)
		        {
		            workType.NonPickingWorktypeGuid = workType.NonPickingWorktype.Guid;
		        }
            }


            if (workType.Guid == Guid.Empty)
            {
                workType.Guid = Guid.NewGuid();
                Database.Insert(workType);
                tracker.Track(BuildInsertChange(workType));
            }
            else
            {
                Database.Update(workType);
                tracker.Track(BuildUpdateChange(workType));
            }
            
            // The key is removed after the row is written, so the next GetWorkTypesRequest
            // rebuilds the list from the saved data.
            cache.Remove("WorkType");
            
            aggregator.Publish(new WorkTypeUpdated());

            return new SaveWorkTypeResponse();
        }

        private static Change BuildUpdateChange(WorkTypeData wkt)
        {
            Change worktype = BuildChange(wkt);
            worktype.ChangeType = ChangeType.Update;

            return worktype;
        }

        private static Change BuildChange(WorkTypeData wkt)
        {
            return new Change
            {
                TableName = "WorkType",
                Priority = ChangePriority.Normal,
                Changes =
                {
                    {"WKT_GUID", wkt.Guid},
                    {"WKT_NAME", wkt.Name},
                    {"WKT_TYPE", wkt.Type},
                    {"WKT_HOUR_RATE", wkt.HourRate},
                    {"WKT_SALARY_RATE", wkt.SalaryRate},
                    {"WKT_HAS_OVERTIME", wkt.HasOvertime},
                    {"WKT_OVERTIME_START_HOURS", wkt.OvertimeStartHours},
                    {"WKT_OVERTIME_RATE_FACTOR", wkt.OvertimeRateFactor},
                    {"WKT_NONPICKING_WKT_GUID", wkt.NonPickingWorktypeGuid},
                    {"WKT_PICKING_TARGET_WEIGHT", wkt.TargetPickingWeight},
                    {"WKT_PICKING_TARGET_WEIGHT_RATE", wkt.TargetPickingWeightPerHour},
                    {"WKT_PAID_BREAKS", wkt.PaidBreaks}
                }
            };
        }

        /// <summary>
        /// This builder is an instance method, unlike the others, because it reads
        /// farmService.Farm.Guid for WKT_FRM_GUID. Only inserts send that column.
        /// </summary>
        private Change BuildInsertChange(WorkTypeData wkt)
        {
            Change insert = BuildChange(wkt);
            insert.ChangeType = ChangeType.Insert;
            insert.Changes["WKT_FRM_GUID"] = farmService.Farm.Guid;

            return insert;
        } 
    }
}
