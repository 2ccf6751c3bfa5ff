using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Packaging.Data
{
    /// <summary>
    /// One delivery of packaging from a supplier and how much of it remains, stored in the
    /// PackagingStock table.
    /// </summary>
    public class PackagingStockData
    {
        public Guid Guid { get; set; }

        public Guid FarmGuid { get; set; }

        public Guid PackagingGuid { get; set; }

        public string Supplier { get; set; }

        public string Reference { get; set; }

        public DateTime Date { get; set; }

        public int Quantity { get; set; }

        public int QuantityRemaining { get; set; }

        public decimal Cost { get; set; }

        [Ignore]
        public PackagingData Packaging { get; set; }
    }

    public class PackagingStockDataMap : ClassMap<PackagingStockData>
    {
        public PackagingStockDataMap()
        {
            Table("PackagingStock");

            PrimaryKey(s => s.Guid, "PST_GUID");
            Map(s => s.FarmGuid, "PST_FRM_GUID");
            Map(s => s.PackagingGuid, "PST_PAK_GUID");
            Map(s => s.Supplier, "PST_SUPPLIER");
            Map(s => s.Reference, "PST_REFERENCE");
            Map(s => s.Date, "PST_DATE");
            Map(s => s.Quantity, "PST_QUANTITY");
            Map(s => s.QuantityRemaining, "PST_QUANTITY_REMAINING");
            Map(s => s.Cost, "PST_COST");
        }
    }
}
