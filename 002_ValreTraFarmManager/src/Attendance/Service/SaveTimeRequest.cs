/*
 * Carries a time entry to SaveTimeRequestHandler, with a flag for deducting work type breaks, and
 * marks the request for upward sync.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class SaveTimeRequest : Request
    {
        public SaveTimeRequest(TimeData time, bool deductBreaks)
        {
            this.Time = time;
            this.DeductBreaks = deductBreaks;
        }

        public TimeData Time { get; private set; }
        /// <summary>
        /// When false, the handler keeps the entry's own Breaks value and subtracts it.
        /// </summary>
        public bool DeductBreaks { get; private set; }

        public override SyncDirection? SyncDirection => Sync.SyncDirection.Up;
    }
}
