using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    /// <summary>
    /// Marks whether a picker's picking on one day is paid at the bonus values. Stored in the
    /// PickingBonus table.
    /// </summary>
    public class PickingBonusData
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public Guid PickerGuid { get; set; }
        public DateTime Date { get; set; }
        public bool Bonus { get; set; }
    }

    public class PickingBonusDataMap : ClassMap<PickingBonusData>
    {
        public PickingBonusDataMap()
        {
            Table("PickingBonus");

            PrimaryKey(b => b.Guid, "PBO_GUID");
            Map(b => b.FarmGuid, "PBO_FRM_GUID");
            Map(b => b.PickerGuid, "PBO_PKR_GUID").Indexed();
            Map(b => b.Date, "PBO_DATE").Indexed();
            Map(b => b.Bonus, "PBO_BONUS");
        }
    }
}
