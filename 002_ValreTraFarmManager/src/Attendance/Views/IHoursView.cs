/*
 * Hours view with one assignable delegate that loads a date range.
 */
using System;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance.Views
{
    public interface IHoursView : IView
    {
        Action<DateTime,DateTime> Load { get; set; }
    }
}
