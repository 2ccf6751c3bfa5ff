/*
 * Asks ClockOnStatusRequestHandler for one picker's time rows on the date part of Time.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class ClockOnStatusRequest : Request
    {
        public DateTime Time { get; set; }

        public PickerData Picker { get; set; }
    }
}
