/*
 * Timesheet view contract. TimesheetController assigns Load, calls the first Show once with work
 * types, flags and the setting, then calls the second Show with each loaded timesheet list.
 */
using System;
using System.Collections.Generic;
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.Attendance.Entities;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance.Views
{
    public interface ITimesheetView : IView
    {
        Action<DateTime,DateTime, WorkTypeData> Load { get; set; }
        void Show(List<WorkTypeData> workTypes, bool showSignBox, bool showBreaks, Setting setting);

        void Show(List<Timesheet> timesheets);
    }
}
