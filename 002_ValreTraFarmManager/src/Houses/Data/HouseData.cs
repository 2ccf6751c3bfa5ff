/*
 * Stores a house of a farm and maps it to the House table: its name, integer area, optional last
 * fill date and an Active flag kept as a string. The map marks no column as indexed.
 */
using System;
using System.Linq.Expressions;

namespace ValreTra.FarmManager.Houses.Data
{
    public class HouseData
    {
        public Guid Guid { get; set; }

        public Guid FarmGuid { get; set; }

        public string Name { get; set; }

        public int Area { get; set; }

        public DateTime? LastFillDate { get; set; }

        public string Active { get; set; }
    }

    public class HouseDataMap : Infrastructure.Data.ClassMap<HouseData>
    {
        public HouseDataMap() :
            base()
        {
            Table("House");
            PrimaryKey(h => h.Guid, "HSE_GUID");
            Map(h => h.FarmGuid, "HSE_FRM_GUID");
            Map(h => h.Name, "HSE_NAME");
            Map(h => h.Area, "HSE_AREA");
            Map(h => h.LastFillDate, "HSE_LAST_FILL_DATE");
            Map(h => h.Active, "HSE_ACTIVE");
        }
    }
}
