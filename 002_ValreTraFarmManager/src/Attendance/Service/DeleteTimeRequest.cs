/*
 * Wraps the time record to delete. The record is fixed at construction.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class DeleteTimeRequest : Request
    {
        public DeleteTimeRequest(TimeData time)
        {
            Time = time;
        }

        public TimeData Time { get; private set; }

        public override SyncDirection? SyncDirection
        {
            get
            {
                // Up, unlike the clock-on and clock-off requests, which report Both.
                return Sync.SyncDirection.Up;
            }
        }
    }
}
