/*
 * Carries the picker, the clock-on moment and an optional work type to ClockOnRequestHandler.
 * SyncDirection reports Both.
 */
using System;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Attendance.Service
{
    public class ClockOnRequest : Request
    {
        public PickerData Picker { get; set; }

        public DateTime Time { get; set; }

        /// <summary>
        /// Optional. When it is null, the handler uses the picker's own WorkTypeGuid.
        /// </summary>
        public WorkTypeData Type { get; set; }

        public override SyncDirection? SyncDirection
        {
            get { return Sync.SyncDirection.Both; }
        }
    }
}
