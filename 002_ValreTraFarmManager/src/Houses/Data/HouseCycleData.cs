/*
 * Describes one fill-to-end cycle of a house as a stored record plus its column map.
 * HouseCycleData carries the stored values, three [Ignore] related-object properties that the map
 * does not list, and a computed TotalYieldPerTonne. HouseCycleDataMap pairs each stored property
 * with a column of the HouseCycle table and marks the farm, house and sequence columns as Indexed.
 * The computed yield and the related-object properties get no Map line.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Planning.Data;

namespace ValreTra.FarmManager.Houses.Data
{
    public class HouseCycleData
    {
        public Guid Guid { get; set; }

        public Guid FarmGuid { get; set; }
        public Guid HouseGuid { get; set; }

        public int SequenceYear { get; set; }
        public int Sequence { get; set; }

        public DateTime? FillDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? BreakDate { get; set; }

        public decimal? CompostWeight { get; set; }
        public Guid? CompostSupplier { get; set; }
        public string Spawn { get; set; }

        public bool? CompostHasSupplement { get; set; }

        public Guid? CasingSupplier { get; set; }

        public decimal TotalYield { get; set; }
        public int Area { get; set; }

        public string Notes { get; set; }

        public decimal? Moisture { get; set; }

        public decimal? TargetYieldPerMeter { get; set; }
        public decimal? TargetYieldPerTonne { get; set; }

        public Guid? CropPlanGuid { get; set; }

        [Ignore]
        public HouseData House { get; set; }

        [Ignore]
        public CropPlan CropPlan { get; set; }

        [Ignore]
        public List<HouseTotalData> Totals { get; set; }

        /// <summary>
        /// Joins year, sequence and short fill date with " - ". With no fill date the third part is
        /// empty, so the text ends in " - ".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} - {1} - {2}", SequenceYear.ToString(), Sequence.ToString(), FillDate.HasValue ? FillDate.Value.ToShortDateString() : "");
        }

        public decimal TotalYieldPerTonne
        {
            get
            {
                // GetValueOrDefault turns a null weight into 0, so null, zero and negative weights
                // all return 0 instead of dividing. Example: TotalYield 5000 over CompostWeight 20
                // gives 250.
                if(CompostWeight.GetValueOrDefault() > 0)
                {
                    return TotalYield / CompostWeight.Value;
                }

                return 0;
            }
        }

        public string Type { get; set; }

        public string IsDeleted { get; set; }
    }

    public class HouseCycleDataMap : ClassMap<HouseCycleData>
    {
        public HouseCycleDataMap() :
            base()
        {
            Table("HouseCycle");

            PrimaryKey(hc => hc.Guid, "HCY_GUID");

            // Only these four columns are marked Indexed; BreakDate and the remaining columns are
            // plain.
            Map(hc => hc.FarmGuid, "HCY_FRM_GUID").Indexed();
            Map(hc => hc.HouseGuid, "HCY_HSE_GUID").Indexed();

            Map(hc => hc.SequenceYear, "HCY_SEQUENCE_YEAR").Indexed();
            Map(hc => hc.Sequence, "HCY_SEQUENCE").Indexed();
            Map(hc => hc.FillDate, "HCY_FILL_DATE");
            Map(hc => hc.EndDate, "HCY_END_DATE");
            Map(hc => hc.CompostWeight, "HCY_COMPOST_WEIGHT");
            Map(hc => hc.CompostSupplier, "HCY_COMPOST_SUP_GUID");
            Map(hc => hc.CompostHasSupplement, "HCY_COMPOST_SUPPLEMENT");
            Map(hc => hc.Spawn, "HCY_COMPOST_SPAWN");
            Map(hc => hc.CasingSupplier, "HCY_CASING_SUP_GUID");
            Map(hc => hc.TotalYield, "HCY_TOTAL_YIELD");
            Map(hc=>hc.BreakDate, "HCY_BREAK_DATE");
            Map(hc => hc.Area, "HCY_AREA");
            Map(hc => hc.Notes, "HCY_NOTES");
            Map(hc => hc.Moisture, "HCY_MOISTURE");
            Map(hc => hc.TargetYieldPerMeter, "HCY_TARGET_YIELD_PER_METER");
            Map(hc => hc.TargetYieldPerTonne, "HCY_TARGET_YIELD_PER_TONNE");
            Map(hc => hc.CropPlanGuid, "HCY_CRP_GUID");
            Map(hc => hc.Type, "HCY_TYPE");
            Map(hc => hc.IsDeleted, "HCY_IS_DELETED");
        }
    }
}
