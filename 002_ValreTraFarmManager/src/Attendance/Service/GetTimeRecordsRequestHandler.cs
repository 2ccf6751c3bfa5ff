/*
 * Declares the database handler for GetAttendanceRecordsRequest, which produces
 * GetAttendanceRecordsResponse. Its constructor passes the database to the base class and marks
 * the handler ReadOnly.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetTimeRecordsRequestHandler : DatabaseRequestHandler<GetAttendanceRecordsRequest, GetAttendanceRecordsResponse>
    {
        public GetTimeRecordsRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }
    }
}
