/*
 * Describes one product line counted in a stock take and, through StockDetailDataMap, the
 * StockDetail column that holds each stored property. ProductName and Weight have no column there.
 * The column marked Indexed, SKD_STK_GUID, carries StockGuid, the take a line belongs to.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Stock.Data
{
    /// <summary>
    /// One product counted in a stock take, stored in the StockDetail table.
    /// </summary>
    public class StockDetailData
    {
        public Guid Guid { get; set; }

        public Guid StockGuid { get; set; }

        public string Pallet { get; set; }

        public Guid ProductGuid { get; set; }

        public Guid ProductAuditGuid { get; set; }

        /// <summary>
        /// Nullable, unlike Quantity, so a line can be stored without crate figures.
        /// </summary>
        public int? CrateQuantity { get; set; }

        public int? CrateSize { get; set; }

        public int Quantity { get; set; }

        [Ignore]
        public string ProductName { get; set; }

        [Ignore]
        public decimal Weight { get; set; }
    }

    public class StockDetailDataMap : ClassMap<StockDetailData>
    {
        public StockDetailDataMap()
        {
            Table("StockDetail");

            PrimaryKey(d => d.Guid, "SKD_GUID");
            Map(d => d.StockGuid, "SKD_STK_GUID").Indexed();
            Map(d => d.Pallet, "SKD_PALLET");
            Map(d => d.ProductGuid, "SKD_PRD_GUID");
            Map(d => d.ProductAuditGuid, "SKD_PRA_GUID");
            Map(d => d.CrateQuantity, "SKD_CRATE_QUANTITY");
            Map(d => d.CrateSize, "SKD_CRATE_SIZE");
            Map(d => d.Quantity, "SKD_QUANTITY");
        }
    }
}
