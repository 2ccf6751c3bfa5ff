/*
 * Describes a farm's attendance type, with its code, description, default flag and active flag,
 * and maps it to the AttendanceType table.
 */
using ValreTra.FarmManager.Infrastructure.Data;
using System;

namespace ValreTra.FarmManager.Attendance.Data
{
    public class AttendanceType
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; }

        public AttendanceType() { }
    }

    public class AttendanceTypeMap : ClassMap<AttendanceType>
    {
        public AttendanceTypeMap()
        {
            Table("AttendanceType");
            PrimaryKey(a => a.Guid, "ATT_GUID");

            Map(a => a.FarmGuid, "ATT_FRM_GUID");
            Map(a => a.Code, "ATT_CODE");
            // Description is stored in ATT_NAME; SaveAttendanceTypeRequestHandler fills it from
            // Code when it is blank.
            Map(a => a.Description, "ATT_NAME");
            Map(a => a.IsDefault, "ATT_IS_DEFAULT");
            Map(a => a.IsActive, "ATT_IS_ACTIVE");
        }
    }
}
