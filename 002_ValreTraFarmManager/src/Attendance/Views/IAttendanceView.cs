/*
 * Contract for an attendance screen. The controller passes lookups to Setup and records to
 * ShowAttendance, and assigns delegate properties that the view calls to ask for a date range and
 * to save or delete time and attendance entries.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance.Views
{
    public interface IAttendanceView : IView
    {
        Action<DateTime, DateTime> ShowDate { get; set; }

        void Setup(List<WorkTypeData> workTypes, List<AttendanceType> attendanceTypes, List<HouseData> houses, bool allowShowHouses);

        /// <summary>
        /// Data.Attendance is qualified because, inside this namespace, a bare Attendance resolves
        /// to the namespace ValreTra.FarmManager.Attendance.
        /// </summary>
        void ShowAttendance(List<Data.Attendance> data, List<TimeData> times, List<PickerData> pickers);

        void SetDate(DateTime date);

        void SetMinDate(DateTime date);

        Action<TimeData,bool> SaveTimeEntry { get; set; }

        Action<TimeData> DeleteTimeEntry { get; set; }

        Action<Data.Attendance> SaveAttendanceEntry { get; set; }

        Action<Data.Attendance> DeleteAttendanceEntry { get; set; }
    }
}
