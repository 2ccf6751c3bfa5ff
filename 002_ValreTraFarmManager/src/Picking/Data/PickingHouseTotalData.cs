/*
 * Holds a collector's count for one house, product and day, and maps each property to a
 * PHT_-prefixed column of the PickingHouseTotal table. It has the same fields as PickedQuantity
 * except the picker.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    /// <summary>
    /// A collector's count of one product in one house on one day, as entered on one device.
    /// Stored in the PickingHouseTotal table.
    /// </summary>
    public class PickingHouseTotalData
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public Guid DeviceGuid { get; set; }
        public Guid HouseGuid { get; set; }
        public DateTime Date { get; set; }
        public Guid ProductGuid { get; set; }
        /// <summary>
        /// Kept next to ProductGuid, as in PickedQuantity, so the count stays tied to the product
        /// audit row that applied when it was entered.
        /// </summary>
        public Guid ProductAuditGuid { get; set; }
        public int Quantity { get; set; }
        public DateTime CreatedTime { get; set; }
        /// <summary>
        /// Nullable, unlike CreatedTime.
        /// </summary>
        public DateTime? UpdatedTime { get; set; }
    }

    public class PickingHouseTotalDataMap : ClassMap<PickingHouseTotalData>
    {
        public PickingHouseTotalDataMap()
        {
            Table("PickingHouseTotal");

            PrimaryKey(t => t.Guid, "PHT_GUID");
            Map(t => t.FarmGuid, "PHT_FRM_GUID");
            Map(t => t.DeviceGuid, "PHT_DEV_GUID");
            Map(t => t.HouseGuid, "PHT_HSE_GUID");
            // The date is the only indexed column in this table.
            Map(t => t.Date, "PHT_DATE").Indexed();
            Map(t => t.ProductGuid, "PHT_PRD_GUID");
            Map(t => t.ProductAuditGuid, "PHT_PRA_GUID");
            Map(t => t.Quantity, "PHT_QUANTITY");
            Map(t => t.CreatedTime, "PHT_CREATED_TIME");
            Map(t => t.UpdatedTime, "PHT_UPDATED_TIME");
        }
    }
}
