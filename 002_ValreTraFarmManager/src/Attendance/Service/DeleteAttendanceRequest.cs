/*
 * Wraps the attendance record to delete without checking it for null. Every instance reports the
 * sync direction Up, whatever the record holds.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    /// <summary>
    /// Removes one attendance record and queues the delete for upload.
    /// </summary>
    public class DeleteAttendanceRequest : Request
    {
        public DeleteAttendanceRequest(Attendance.Data.Attendance attendance)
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
