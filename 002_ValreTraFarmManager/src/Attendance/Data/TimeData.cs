/*
 * Holds one time entry for a picker on a date, with optional start and end times, break and total
 * minutes, and an optional work type and house, and maps it to the Time table. Picker and WorkType
 * are objects for callers that TimeDataMap does not map to columns.
 */
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using System;

namespace ValreTra.FarmManager.Attendance.Data
{
    public class TimeData
    {
        public TimeData()
        {
            // New entries start as finalised unless the caller clears the flag.
            this.Finalised = true;
        }
        
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public Guid DeviceGuid { get; set; }

        public Guid PickerGuid { get; set; }
        public DateTime Date { get; set; }

        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Both are minutes; SaveTimeRequestHandler sets Total as the span minus Breaks.
        /// </summary>
        public int Breaks { get; set; }
        public int Total { get; set; }

        public Guid? WorkTypeGuid { get; set; }
        public Guid? HouseGuid { get; set; }
        public bool Finalised { get; set; }

        [Ignore]
        public PickerData Picker { get; set; }
        [Ignore]
        public WorkTypeData WorkType { get; set; }
    }

    public class TimeDataMap : ClassMap<TimeData>
    {
        public TimeDataMap()
        {
            this.Table("Time");

            this.PrimaryKey(t => t.Guid, "TMS_GUID");
            this.Map(w => w.FarmGuid, "TMS_FRM_GUID");
            this.Map(w => w.DeviceGuid, "TMS_DEV_GUID");
            // Only the picker and date columns are marked as indexed.
            this.Map(w => w.PickerGuid, "TMS_PKR_GUID").Indexed();
            this.Map(w => w.WorkTypeGuid, "TMS_WKT_GUID");
            
            this.Map(w => w.Date, "TMS_DATE").Indexed();
            this.Map(w => w.StartTime, "TMS_STARTTIME");
            this.Map(w => w.EndTime, "TMS_ENDTIME");
            this.Map(w => w.Breaks, "TMS_BREAKS");
            this.Map(w => w.Total, "TMS_TOTAL");
            this.Map(w => w.HouseGuid, "TMS_HSE_GUID");
            this.Map(w => w.Finalised, "TMS_FINALISED");
        }
    }
}
