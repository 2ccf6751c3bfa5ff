using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    /// <summary>
    /// The area a picker picked on one day, summed per picker for the picking rates. Stored in
    /// the PickingArea table.
    /// </summary>
    public class PickingAreaData
    {
        public Guid Guid { get; set; }
        public Guid PickerGuid { get; set; }
        public DateTime Date { get; set; }
        public decimal Area { get; set; }
    }

    public class PickingAreaDataMap : ClassMap<PickingAreaData>
    {
        public PickingAreaDataMap()
        {
            Table("PickingArea");

            PrimaryKey(a => a.Guid, "PAR_GUID");
            Map(a => a.PickerGuid, "PAR_PKR_GUID");
            Map(a => a.Date, "PAR_DATE").Indexed();
            Map(a => a.Area, "PAR_AREA");
        }
    }
}
