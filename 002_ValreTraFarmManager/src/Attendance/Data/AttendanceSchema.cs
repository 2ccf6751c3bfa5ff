/*
 * Supplies DbSchema with the three attendance class maps, for time entries, attendance types and
 * attendance records, in that order.
 */
using ValreTra.FarmManager.Infrastructure.Data;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Attendance.Data
{
    public class AttendanceSchema : DbSchema
    {
        protected override IEnumerable<IClassMap> InternalGetClassMaps()
        {
            yield return new TimeDataMap();
            yield return new AttendanceTypeMap();
            yield return new Data.AttendanceMap();
        }
    }
}
