/*
 * Holds a dated estimate for a house cycle, given both per meter and per tonne, and maps it to the
 * HouseEstimate table with cycle and date indexed. The unmapped Cycle reference lets
 * CaclulatedWeight turn the per-tonne figure into a weight.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Houses.Data
{
    public class HouseEstimate
    {
        public Guid Guid { get; set; }

        public Guid HouseCycleGuid { get; set; }
        public Guid HouseGuid { get; set; }

        public DateTime Date { get; set; }

        public string Type { get; set; }

        public decimal WeightPerMeter { get; set; }
        public decimal WeightPerTonne { get; set; }

        [Ignore]
        public HouseCycleData Cycle { get; set; }

        /// <summary>
        /// Reads Cycle once into a local and returns 0 when it is null; a null compost weight
        /// counts as 0, and WeightPerMeter is not used. Example: compost weight 20 times
        /// WeightPerTonne 12.5 gives 250.
        /// </summary>
        public decimal CaclulatedWeight()
        {
            var cycle = Cycle;
            if (cycle == null) return 0;

            return cycle.CompostWeight.GetValueOrDefault() * WeightPerTonne;
        }
    }

    public class HouseEstimateMap : ClassMap<HouseEstimate>
    {
        public HouseEstimateMap() :
            base()
        {
            Table("HouseEstimate");

            PrimaryKey(e => e.Guid, "HST_GUID");

            Map(e => e.HouseGuid, "HST_HSE_GUID");
            Map(e => e.HouseCycleGuid, "HST_HCY_GUID").Indexed();

            Map(e => e.Date, "HST_DATE").Indexed();

            Map(e => e.Type, "HST_TYPE");

            Map(e => e.WeightPerMeter, "HST_WEIGHT_PER_METER");
            Map(e => e.WeightPerTonne, "HST_WEIGHT_PER_TONNE");
        }
    }
}
