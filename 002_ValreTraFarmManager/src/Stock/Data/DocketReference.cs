using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Stock.Data
{
    /// <summary>
    /// The count of docket references a device has handed out on one day, stored in the
    /// DocketReference table.
    /// </summary>
    public class DocketReference
    {
        public Guid Guid { get; set; }

        public Guid DeviceGuid { get; set; }

        public DateTime Date { get; set; }

        public int Count { get; set; }
    }

    public class DocketReferenceMap : ClassMap<DocketReference>
    {
        public DocketReferenceMap()
        {
            Table("DocketReference");

            PrimaryKey(r => r.Guid, "REF_GUID");
            Map(r => r.DeviceGuid, "REF_DEV_GUID").Indexed();
            Map(r => r.Date, "REF_DATE");
            Map(r => r.Count, "REF_COUNT");
        }
    }
}
