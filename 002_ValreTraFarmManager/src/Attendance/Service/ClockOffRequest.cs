/*
 * Carries the picker and the clock-off moment to ClockOffRequestHandler. SyncDirection reports
 * Both.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class ClockOffRequest : Request
    {
        public PickerData Picker { get; set; }

        /// <summary>
        /// The date part picks which open record to close, and the full value becomes that record's
        /// end time.
        /// </summary>
        public DateTime Time { get; set; }

        public override SyncDirection? SyncDirection
        {
            get { return Sync.SyncDirection.Both; }
        }
    }
}
