/*
 * Holds one line of a picking total: a quantity of a product together with the product audit
 * record in effect. It maps to the PickingTotalDetail table.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    public class PickingTotalDetailData
    {
        public Guid Guid { get; set; }
        public Guid PickingTotalGuid { get; set; }
        public Guid ProductGuid { get; set; }
        public Guid ProductAuditGuid { get; set; }
        public int Quantity { get; set; }
    }

    public class PickingTotalDetailDataMap : ClassMap<PickingTotalDetailData>
    {
        public PickingTotalDetailDataMap()
        {
            Table("PickingTotalDetail");

            PrimaryKey(d => d.Guid, "PTD_GUID");
            // The PTD_PTL_GUID column carries the PTL prefix of the PickingTotal table, and it is
            // the only indexed column here.
            Map(d => d.PickingTotalGuid, "PTD_PTL_GUID").Indexed();
            Map(d => d.ProductGuid, "PTD_PRD_GUID");
            Map(d => d.ProductAuditGuid, "PTD_PRA_GUID");
            Map(d => d.Quantity, "PTD_QUANTITY");
        }
    }
}
