/*
 * Bundles the attendance and time rows with the pickers, work types, attendance types and houses
 * needed to show them.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Attendance.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadAttendanceResponse : Response
    {
        public List<Attendance.Data.Attendance> Attendance { get; set; }
        public List<TimeData> Times { get; set; }
        public List<PickerData> Pickers { get; set; }
        public List<WorkTypeData> WorkTypes { get; set; }
        public List<AttendanceType> AttendanceTypes { get; set; }
        public List<HouseData> Houses { get; set; }
        /// <summary>
        /// Whether time may be shown per house, taken from the KioskTimePerHouse setting.
        /// </summary>
        public bool AllowShowHouses { get; set; }
    }
}
