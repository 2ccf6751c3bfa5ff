/*
 * Loads the attendance types for selection. Only active rows are returned, ordered by code.
 */
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class GetAttendanceTypesRequestHandler : DatabaseRequestHandler<GetAttendanceTypesRequest, GetAttendanceTypesResponse>
    {
        public GetAttendanceTypesRequestHandler(IDatabase database) : base(database)
        {
        }

        public override GetAttendanceTypesResponse Handle(GetAttendanceTypesRequest request)
        {
            GetAttendanceTypesResponse response = new GetAttendanceTypesResponse();
            // Inactive types stay in the table but are left out here, so records that point to
            // them can still exist.
            response.Types = Database.Query<AttendanceType>("SELECT * FROM AttendanceType WHERE ATT_IS_ACTIVE=? ORDER BY ATT_CODE ", true);
            return response;
        }
    }
}
