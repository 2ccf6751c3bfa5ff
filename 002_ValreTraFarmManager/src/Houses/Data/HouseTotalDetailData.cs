/*
 * Records a product quantity under a house total, with a product and a product audit reference,
 * and maps it to the HouseTotalDetail table. The map class has no access modifier, so it is
 * internal to its assembly; the total link and the audit link are both indexed.
 */
using ValreTra.FarmManager.Infrastructure.Data;
using System;

namespace ValreTra.FarmManager.Houses.Data
{
    public class HouseTotalDetailData
    {
        public Guid Guid { get; set; }

        public Guid HouseTotalGuid { get; set; }

        public Guid ProductGuid { get; set; }

        public Guid ProductAuditGuid { get; set; }

        public int Quantity { get; set; }
    }

    class HouseTotalDetailDataMap : ClassMap<HouseTotalDetailData>
    {
        public HouseTotalDetailDataMap() :
            base()
        {
            Table("HouseTotalDetail");

            PrimaryKey(h => h.Guid, "HTD_GUID");

            Map(h => h.HouseTotalGuid, "HTD_HTL_GUID").Indexed();
            Map(h => h.ProductGuid, "HTD_PRD_GUID");
            Map(h => h.ProductAuditGuid, "HTD_PRA_GUID").Indexed();
            Map(h => h.Quantity, "HTD_QUANTITY");
        }
    }
}
