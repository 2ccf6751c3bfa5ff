/*
 * Saves one work-type break using the request's own object. An empty Guid gets a new Guid and the
 * row is inserted; any other Guid leads to an update. In both cases a Change for the WorkTypeBreak
 * table goes to the tracker. Inserts and updates share one column set, and only the insert adds
 * BRK_WKT_GUID, the break's work type.
 */
using System;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class
SaveWorkTypeBreakRequestHandler : DatabaseRequestHandler<SaveWorkTypeBreakRequest, SaveWorkTypeBreakResponse>
    {
        private readonly IChangeTracker tracker;

        public SaveWorkTypeBreakRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            ReadOnly = false;
            this.tracker = tracker;
        }

        public override SaveWorkTypeBreakResponse Handle(SaveWorkTypeBreakRequest request)
        {
            var workTypeBreakData = request.WorkTypeBreak;

            if (workTypeBreakData.Guid == Guid.Empty)
            {
                // The Guid is set before the insert, so the stored row, the tracked change and the
                // caller's object all share it.
                workTypeBreakData.Guid = Guid.NewGuid();
                Database.Insert(workTypeBreakData);
                // The change is tracked only after Insert returns, so a failed insert queues no
                // change.
                tracker.Track(BuildInsertChange(workTypeBreakData));
            }
            else
            {
                Database.Update(workTypeBreakData);
                tracker.Track(BuildUpdateChange(workTypeBreakData));
            }

            return new SaveWorkTypeBreakResponse();
        }

        private static Change BuildInsertChange(WorkTypeBreakData workTypeBreakData)
        {
            Change change = BuildChange(workTypeBreakData);
            change.ChangeType = ChangeType.Insert;
            change.Changes["BRK_WKT_GUID"] = workTypeBreakData.WorkTypeGuid;
            
            return change;
        }

        private static Change BuildUpdateChange(WorkTypeBreakData workTypeBreakData)
        {
            Change change = BuildChange(workTypeBreakData);
            change.ChangeType = ChangeType.Update;
            
            return change;
        }

        /// <summary>
        /// Column set shared by both kinds of change, at Normal priority. Each caller sets
        /// ChangeType afterwards.
        /// </summary>
        private static Change BuildChange(WorkTypeBreakData workTypeBreakData)
        {
            return new Change
            {
                TableName = "WorkTypeBreak",
                Priority = ChangePriority.Normal,
                Changes =
                {
                    {"BRK_GUID", workTypeBreakData.Guid},
                    {"BRK_SET_TIME", workTypeBreakData.SetTime},
                    {"BRK_TIME_FROM_START", workTypeBreakData.TimeFromStart},
                    {"BRK_IS_FIXED_DURATION", workTypeBreakData.IsFixedDuration},
                    {"BRK_IS_SET_TIME_DATA", workTypeBreakData.IsSetTime},
                    {"BRK_FIXED_DURATION", workTypeBreakData.FixedDuration}
                }
            };
        }
    }
}
