using System;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Stock.Data
{
    /// <summary>
    /// One line of a stock transaction: a product on a pallet, counted in units and crates, stored
    /// in the StockTransactionDetail table.
    /// </summary>
    public class StockTransactionDetailData
    {
        public Guid Guid { get; set; }

        public Guid StockTransactionGuid { get; set; }

        public Guid ProductGuid { get; set; }

        public Guid ProductAuditGuid { get; set; }

        public string Pallet { get; set; }

        public string ProductCode { get; set; }

        public int? CrateQuantity { get; set; }

        public int? CrateSize { get; set; }

        public decimal Quantity { get; set; }

        public decimal? UnitValue { get; set; }

        public decimal? UnitWeight { get; set; }

        public Guid? ContactProductGuid { get; set; }

        [Ignore]
        public string ProductName { get; set; }

        [Ignore]
        public string ProductCategory { get; set; }

        [Ignore]
        public ProductData Product { get; set; }

        /// <summary>
        /// Quantity times unit value; null when the line has no unit value.
        /// </summary>
        [Ignore]
        public decimal? Value
        {
            get { return Quantity * UnitValue; }
        }

        /// <summary>
        /// Quantity times unit weight, a missing unit weight counting as 0.
        /// </summary>
        [Ignore]
        public decimal Weight
        {
            get { return Quantity * UnitWeight.GetValueOrDefault(); }
        }
    }

    public class StockTransactionDetailDataMap : ClassMap<StockTransactionDetailData>
    {
        public StockTransactionDetailDataMap()
        {
            Table("StockTransactionDetail");

            PrimaryKey(d => d.Guid, "STD_GUID");
            Map(d => d.StockTransactionGuid, "STD_STN_GUID").Indexed();
            Map(d => d.ProductGuid, "STD_PRD_GUID");
            Map(d => d.ProductAuditGuid, "STD_PRA_GUID");
            Map(d => d.Pallet, "STD_PALLET");
            Map(d => d.ProductCode, "STD_CODE");
            Map(d => d.CrateQuantity, "STD_CRATE_QUANTITY");
            Map(d => d.CrateSize, "STD_CRATE_SIZE");
            Map(d => d.Quantity, "STD_QUANTITY");
            Map(d => d.UnitValue, "STD_UNIT_VALUE");
            Map(d => d.UnitWeight, "STD_UNIT_WEIGHT");
            Map(d => d.ContactProductGuid, "STD_CPR_GUID");
        }
    }
}
