using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance.Views
{
    /// <summary>
    /// Shows a list of Pickers in a select box. Display a clock on/clock off button. Show the current clock on/off status of the Picker when selected.
    /// </summary>
    public interface IRecordTimeView : IView
    {
        /// <summary>
        /// Show the controls and pickers in the select box
        /// </summary>
        /// <param name="pickers"></param>
        /// <param name="workTypes"></param>
        void Show(List<PickerData> pickers, List<WorkTypeData> workTypes);

        /// <summary>
        /// Show the current clock off status on the view 
        /// </summary>
        /// <param name="pickerData"></param>
        /// <param name="time"></param>
        void SetStatus(PickerData pickerData, List<TimeData> time);

        /// <summary>
        /// Raised when a picker is selected, to ask for that picker's status at the given time.
        /// </summary>
        event Action<PickerData, DateTime> GetStatus;

        /// <summary>
        /// Event triggered when the Picker selects the clock on button
        /// </summary>
        event Action<PickerData, DateTime,WorkTypeData> ClockOn;

        /// <summary>
        /// Event triggered when the Picker selects the clock off button
        /// </summary>
        event Action<PickerData, DateTime, WorkTypeData> ClockOff;
    }
}
