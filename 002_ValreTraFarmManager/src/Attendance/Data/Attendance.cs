/*
 * Defines an attendance record, one employee's attendance type on a date with comments, and maps
 * it to the Attendance table.
 */
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using System;

namespace ValreTra.FarmManager.Attendance.Data
{
    public class Attendance
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public Guid EmployeeGuid { get; set; }
        public Guid AttendanceTypeGuid { get; set; }
        
        public DateTime Date { get; set; }

        public string Comments { get; set; }

        /// <summary>
        /// Objects carried for display; AttendanceMap maps only the GUID keys, not these
        /// properties.
        /// </summary>
        [Ignore]
        public AttendanceType AttendanceType { get; set; }
        [Ignore]
        public PickerData Picker { get; set; }
    }

    public class AttendanceMap : ClassMap<Data.Attendance>
    {
        public AttendanceMap()
        {
            Table("Attendance");
            PrimaryKey(a => a.Guid, "ATN_GUID");

            Map(a => a.FarmGuid, "ATN_FRM_GUID");
            // The employee key is stored in a picker column, ATN_PKR_GUID, the same suffix the
            // Time table uses for PickerGuid.
            Map(a => a.EmployeeGuid, "ATN_PKR_GUID");
            Map(a => a.AttendanceTypeGuid, "ATN_ATT_GUID");
            Map(a => a.Date, "ATN_DATE");
            Map(a => a.Comments, "ATN_COMMENTS");
        }
    }
}
