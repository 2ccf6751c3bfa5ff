using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Packaging.Data
{
    /// <summary>
    /// Hired packaging moved to or from a contact on a date, with the balance held before and
    /// after, stored in the PackagingHire table.
    /// </summary>
    public class PackagingHireData
    {
        public Guid Guid { get; set; }

        public Guid FarmGuid { get; set; }

        public Guid ContactGuid { get; set; }

        public Guid PackagingGuid { get; set; }

        public DateTime Date { get; set; }

        public int BalanceOpening { get; set; }

        public int QuantityIn { get; set; }

        public int QuantityOut { get; set; }

        public int BalanceClosing { get; set; }

        [Ignore]
        public PackagingData Packaging { get; set; }
    }

    public class PackagingHireDataMap : ClassMap<PackagingHireData>
    {
        public PackagingHireDataMap()
        {
            Table("PackagingHire");

            PrimaryKey(h => h.Guid, "PAH_GUID");
            Map(h => h.FarmGuid, "PAH_FRM_GUID");
            Map(h => h.ContactGuid, "PAH_CON_GUID").Indexed();
            Map(h => h.PackagingGuid, "PAH_PAK_GUID");
            Map(h => h.Date, "PAH_DATE");
            Map(h => h.BalanceOpening, "PAH_BALANCE_OPENING");
            Map(h => h.QuantityIn, "PAH_QUANTITY_IN");
            Map(h => h.QuantityOut, "PAH_QUANTITY_OUT");
            Map(h => h.BalanceClosing, "PAH_BALANCE_CLOSING");
        }
    }
}
