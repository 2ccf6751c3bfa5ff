/*
 * Carries an attendance type to SaveAttendanceTypeRequestHandler and marks the request with an
 * upward sync direction.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class SaveAttendanceTypeRequest : Request
    {
        /// <summary>
        /// The handler may fill in Guid, FarmGuid, IsActive and Description on this same object.
        /// </summary>
        public AttendanceType AttendanceType { get; private set; }

        public SaveAttendanceTypeRequest(AttendanceType attendanceType)
        {
            this.AttendanceType = attendanceType;
        }

        public override Sync.SyncDirection? SyncDirection => Sync.SyncDirection.Up;
    }
}
