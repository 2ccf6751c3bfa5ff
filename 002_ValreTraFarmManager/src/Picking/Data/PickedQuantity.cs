using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    /// <summary>
    /// One picking record: a picker's quantity of one product in one house on one day, as entered
    /// on one device. Stored in the PickingRecord table.
    /// </summary>
    public class PickedQuantity
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public Guid DeviceGuid { get; set; }
        public Guid HouseGuid { get; set; }
        public Guid PickerGuid { get; set; }
        public DateTime Date { get; set; }
        public Guid ProductGuid { get; set; }
        /// <summary>
        /// The product's price-history row in force when the record was made.
        /// </summary>
        public Guid ProductAuditGuid { get; set; }
        public int Quantity { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime? UpdatedTime { get; set; }
    }

    public class PickedQuantityDataMap : ClassMap<PickedQuantity>
    {
        public PickedQuantityDataMap()
        {
            Table("PickingRecord");

            PrimaryKey(r => r.Guid, "PRE_GUID");
            Map(r => r.FarmGuid, "PRE_FRM_GUID");
            Map(r => r.DeviceGuid, "PRE_DEV_GUID");
            Map(r => r.HouseGuid, "PRE_HSE_GUID");
            // Indexed on picker and date, the columns records are looked up by.
            Map(r => r.PickerGuid, "PRE_PKR_GUID").Indexed();
            Map(r => r.Date, "PRE_DATE").Indexed();
            Map(r => r.ProductGuid, "PRE_PRD_GUID");
            Map(r => r.ProductAuditGuid, "PRE_PRA_GUID");
            Map(r => r.Quantity, "PRE_QUANTITY");
            Map(r => r.CreatedTime, "PRE_CREATED_TIME");
            Map(r => r.UpdatedTime, "PRE_UPDATED_TIME");
        }
    }
}
