/*
 * Saves one work-type bonus. It converts the request's IWorkTypeBonus into a WorkTypeBonusData
 * with WorkTypeBonusBuilder.Build, then inserts the row when its Guid is empty and updates it
 * otherwise. In both cases it records a matching Change with the tracker. Insert and update
 * changes share one column set, but only the insert adds WTB_WKT_GUID, so updates never send the
 * owning work type.
 */
using System;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Entities;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class SaveWorkTypeBonusRequestHandler : DatabaseRequestHandler<SaveWorkTypeBonusRequest, SaveWorkTypeBonusResponse>
    {
        private readonly IChangeTracker tracker;

        public SaveWorkTypeBonusRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            ReadOnly = false;
            this.tracker = tracker;
        }

        public override SaveWorkTypeBonusResponse Handle(SaveWorkTypeBonusRequest request)
        {
            // The stored and tracked object is this built WorkTypeBonusData. Variant fields such
            // as Date or DayOfWeek are not among the tracked columns below.
            var bonus = WorkTypeBonusBuilder.Build(request.WorkTypeBonus);
            
            // An empty Guid means a new bonus, so it gets a fresh Guid before insert and the
            // tracked change carries that Guid. It is written back onto the caller's bonus, so a
            // later save or delete of it finds the row.
            if (bonus.Guid == Guid.Empty)
            {
                bonus.Guid = Guid.NewGuid();
                request.WorkTypeBonus.Guid = bonus.Guid;
                // The change is tracked only after Insert returns, so a failed insert queues no
                // change.
                Database.Insert(bonus);
                tracker.Track(BuildInsertChange(bonus));
            }
            else
            {
                Database.Update(bonus);
                tracker.Track(BuildUpdateChange(bonus));
            }

            return new SaveWorkTypeBonusResponse();
        }

        private static Change BuildUpdateChange(WorkTypeBonusData bonus)
        {
            Change change = BuildChange(bonus);
            change.ChangeType = ChangeType.Update;
            
            return change;
        }

        private static Change BuildInsertChange(WorkTypeBonusData bonus)
        {
            Change worktypebonus = BuildChange(bonus);
            worktypebonus.ChangeType = ChangeType.Insert;
            worktypebonus.Changes["WTB_WKT_GUID"] = bonus.WorkTypeGuid;

            return worktypebonus;
        }

        /// <summary>
        /// Column set shared by both kinds of change, at Normal priority. Each caller sets
        /// ChangeType afterwards.
        /// </summary>
        private static Change BuildChange(WorkTypeBonusData bonus)
        {
            return new Change
                   {
                       Priority = ChangePriority.Normal,
                       TableName = "WorkTypeBonus",
                       Changes =
                       {
                           {"WTB_GUID", bonus.Guid},
                           {"WTB_DESCRIPTION", bonus.Description},
                           {"WTB_TYPE", bonus.Type},
                           {"WTB_VALUE", bonus.Value},
                           {"WTB_STATUTORY", bonus.Statutory}
                       }
                   };
        }
    }
}
