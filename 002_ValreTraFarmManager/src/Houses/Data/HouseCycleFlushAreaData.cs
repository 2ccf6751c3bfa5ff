/*
 * Records an area tied to a house cycle, a house, a picker and a flush number, with an optional
 * date, and maps it to the HouseCycleFlushArea table. Area is a decimal here, unlike the integer
 * Area of houses and cycles.
 */
using System;
using System.Linq.Expressions;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Planning.Data;

namespace ValreTra.FarmManager.Houses.Data
{
    public class HouseCycleFlushAreaData
    {
        public Guid Guid { get; set; }

        public Guid HouseCycleGuid { get; set; }
        public Guid HouseGuid { get; set; }
        public Guid PickerGuid { get; set; }

        public int Flush { get; set; }
        public DateTime? Date { get; set; }
        public decimal Area { get; set; }
    }

    public class HouseCycleFlushAreaDataMap : ClassMap<HouseCycleFlushAreaData>
    {
        public HouseCycleFlushAreaDataMap() :
            base()
        {
            Table("HouseCycleFlushArea");

            PrimaryKey(a => a.Guid, "HFA_GUID");

            // The cycle link is the only indexed column of this table.
            Map(hc => hc.HouseCycleGuid, "HFA_HCY_GUID").Indexed();
            Map(hc => hc.HouseGuid, "HFA_HSE_GUID");
            Map(hc => hc.PickerGuid, "HFA_PKR_GUID");
            
            Map(hc => hc.Date, "HFA_DATE");
            Map(hc => hc.Area, "HFA_AREA");
            Map(hc => hc.Flush, "HFA_FLUSH");
        }
    }
}
