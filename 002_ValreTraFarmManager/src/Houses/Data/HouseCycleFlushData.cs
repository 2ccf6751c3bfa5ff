/*
 * Holds per-flush settings of a house cycle and maps them to the HouseCycleFlush table with no
 * indexed columns. The settings are the flush number, optional start and end dates, an optional
 * target yield, an optional target value per meter and an optional supervisor.
 */
using System;
using System.Linq.Expressions;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Planning.Data;

namespace ValreTra.FarmManager.Houses.Data
{
    public class HouseCycleFlushData
    {
        public Guid Guid { get; set; }

        public Guid HouseGuid { get; set; }
        public Guid HouseCycleGuid { get; set; }

        public int Flush { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public decimal? TargetYield { get; set; }

        public decimal? TargetValuePerMeter { get; set; }

        public Guid? SupervisorGuid { get; set; }
    }

    public class HouseCycleFlushDataMap : ClassMap<HouseCycleFlushData>
    {
        public HouseCycleFlushDataMap() :
            base()
        {
            Table("HouseCycleFlush");

            PrimaryKey(a => a.Guid, "HCF_GUID");

            Map(a => a.HouseGuid, "HCF_HSE_GUID");
            Map(a => a.HouseCycleGuid, "HCF_HCY_GUID");
            Map(a => a.Flush, "HCF_FLUSH");
            Map(a => a.StartDate, "HCF_START_DATE");
            Map(a => a.EndDate, "HCF_END_DATE");
            Map(a => a.TargetYield, "HCF_TARGET_YIELD");
            // Property and column names differ here: SupervisorGuid is stored in
            // HCF_SUPERVISOR_PKR_GUID and TargetValuePerMeter in
            // HCF_TARGET_PICKING_VALUE_PER_METER.
            Map(a => a.SupervisorGuid, "HCF_SUPERVISOR_PKR_GUID");
            Map(a => a.TargetValuePerMeter, "HCF_TARGET_PICKING_VALUE_PER_METER");

        }
    }
}
