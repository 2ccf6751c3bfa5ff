/*
 * Stores a dated weight total for one flush of a house cycle, with per-meter and per-tonne
 * estimated weights, and maps it to the HouseTotal table with house and cycle indexed. Cycle,
 * Estimates, Details and House are [Ignore] properties that the map does not list, so they hold
 * related objects without columns.
 */
using ValreTra.FarmManager.Infrastructure.Data;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Houses.Data
{
    public class HouseTotalData
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public Guid HouseGuid { get; set; }
        public Guid HouseCycleGuid { get; set; }

        public DateTime Date { get; set; }
        public int Flush { get; set; }

        /// <summary>
        /// Weight is a float while the estimate fields are decimal, so arithmetic mixing them needs
        /// an explicit conversion.
        /// </summary>
        public float Weight { get; set; }

        public decimal EstimatedWeightPerMeter { get; set; }
        public decimal EstimatedWeightPerTonne { get; set; }

        [Ignore]
        public HouseCycleData Cycle { get; set; }

        [Ignore]
        public List<HouseEstimate> Estimates { get; set; }

        [Ignore]
        public List<HouseTotalDetailData> Details { get; set; }

        [Ignore]
        public HouseData House { get; set; }
    }

    public class HouseTotalDataMap : ClassMap<HouseTotalData>
    {
        public HouseTotalDataMap() :
            base()
        {
            Table("HouseTotal");

            PrimaryKey(h => h.Guid, "HTL_GUID");

            Map(h => h.FarmGuid, "HTL_FRM_GUID");
            Map(h => h.HouseGuid, "HTL_HSE_GUID").Indexed();
            Map(h => h.HouseCycleGuid, "HTL_HCY_GUID").Indexed();

            Map(h => h.Date, "HTL_DATE");
            Map(h => h.Flush, "HTL_FLUSH");

            Map(h => h.Weight, "HTL_WEIGHT");

            Map(h => h.EstimatedWeightPerMeter, "HTL_ESTIMATED_WEIGHT_PER_METER");
            Map(h => h.EstimatedWeightPerTonne, "HTL_ESTIMATED_WEIGHT_PER_TONNE");
        }
    }
}
