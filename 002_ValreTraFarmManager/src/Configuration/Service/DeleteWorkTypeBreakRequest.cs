/*
 * Holds the break data to delete. The handler reads its Guid straight away, which the null check
 * here allows. The sync direction is Up for every instance.
 */
using System;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Configuration.Service
{
    /// <summary>
    /// Asks to delete one break, and a null break is rejected at construction.
    /// </summary>
    public class DeleteWorkTypeBreakRequest : Request
    {
        public DeleteWorkTypeBreakRequest(WorkTypeBreakData workTypeBreakData)
        {
            if (workTypeBreakData == null)
            {
                throw new ArgumentNullException("workTypeBreakData");
            }

            // Stored under the name WorkTypeBreak, which is what the handler reads.
            WorkTypeBreak = workTypeBreakData;
        }

        public WorkTypeBreakData WorkTypeBreak { get; private set; }

        public override SyncDirection? SyncDirection
        {
            get { return Sync.SyncDirection.Up; }
        }
    }
}
