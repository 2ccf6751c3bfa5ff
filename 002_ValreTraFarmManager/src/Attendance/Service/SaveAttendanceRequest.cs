/*
 * Wraps an attendance record to insert or update. The record is fixed at construction, and
 * SyncDirection reports Up only.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class SaveAttendanceRequest : Request
    {
        public SaveAttendanceRequest(Attendance.Data.Attendance attendance)
        {
            Attendance = attendance;
        }

        public Attendance.Data.Attendance Attendance { get; private set; }

        public override SyncDirection? SyncDirection
        {
            get
            {
                return Sync.SyncDirection.Up;
            }
        }
    }
}
