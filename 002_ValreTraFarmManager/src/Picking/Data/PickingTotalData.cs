/*
 * Holds one picker's picking total for a date, and maps it to the PickingTotal table with
 * PTL-prefixed columns.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    public class PickingTotalData
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public Guid PickerGuid { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// The time is a required integer, while weight, value and bonus value are nullable and may
        /// be absent.
        /// </summary>
        public int TimeInMinutes  { get; set; }
        public decimal? Weight { get; set; }
        public decimal? Value { get; set; }
        public decimal? BonusValue { get; set; }
    }

    public class PickingTotalDataMap : ClassMap<PickingTotalData>
    {
        public PickingTotalDataMap()
        {
            Table("PickingTotal");
            
            PrimaryKey(pb => pb.Guid, "PTL_GUID");
            Map(pb => pb.FarmGuid, "PTL_FRM_GUID");
            // PickerGuid and Date are the two columns marked Indexed.
            Map(pb => pb.PickerGuid, "PTL_PKR_GUID").Indexed();
            Map(pb => pb.Date, "PTL_DATE").Indexed();
            Map(pb => pb.TimeInMinutes, "PTL_TIME_MINUTES");
            Map(pb => pb.Weight, "PTL_WEIGHT");
            Map(pb => pb.Value, "PTL_VALUE");
            Map(pb => pb.BonusValue, "PTL_BONUS_VALUE");

        }
    }
}
