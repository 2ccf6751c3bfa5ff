/*
 * Holds a dated copy of a product's weight, picking values, price, crate and cost fields, with a
 * StartDate and an optional EndDate. It maps to the ProductAudit table. Its PriceCurrency
 * normalises short codes the same way ProductData does.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    public class ProductAuditData
    {
        private string priceCurrency;

        public Guid Guid { get; set; }
        public Guid ProductGuid { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// StartDate is required, but EndDate is nullable.
        /// </summary>
        public DateTime? EndDate { get; set; }
        public decimal Weight { get; set; }
        public decimal PickingValue { get; set; }
        public decimal PickingBonusValue { get; set; }
        public decimal Price { get; set; }

        public string PriceCurrency
        {
            get { return priceCurrency; }
            // The comparison is exact and case-sensitive. "S" becomes "GBP" and "E" becomes "EUR",
            // while "s", "USD" or null are stored exactly as given.
            set
            {
                if (string.Equals("S", value))
                {
                    priceCurrency = "GBP";
                }
                else if (string.Equals("E", value))
                {
                    priceCurrency = "EUR";
                }
                else
                {
                    priceCurrency = value;
                }
            }
        }


        public bool HasCrate { get; set; }
        public int? CrateQuantity { get; set; }

        public decimal? AveragePrice { get; set; }
        /// <summary>
        /// Unlike PriceCurrency, this field and PackagingCostCurrency store whatever string they
        /// are given.
        /// </summary>
        public string AveragePriceCurrency { get; set; }

        public decimal? PackagingCost { get; set; }
        public string PackagingCostCurrency { get; set; }
    }

    public class ProductAuditDataMap : ClassMap<ProductAuditData>
    {
        public ProductAuditDataMap()
        {
            Table("ProductAudit");

            PrimaryKey(r => r.Guid, "PRA_GUID");
            Map(r => r.ProductGuid, "PRA_PRD_GUID");
            Map(r => r.StartDate, "PRA_START_DATE");
            Map(r => r.EndDate, "PRA_END_DATE");
            Map(r => r.Weight, "PRA_WEIGHT");
            Map(r => r.PickingValue, "PRA_PICKING_VALUE");
            Map(r => r.PickingBonusValue, "PRA_PICKING_BONUS_VALUE");
            Map(r => r.Price, "PRA_PRICE");
            Map(r => r.PriceCurrency, "PRA_PRICE_CURRENCY");
            Map(r => r.HasCrate, "PRA_HAS_CRATE");
            Map(r => r.CrateQuantity, "PRA_CRATE_QUANTITY");

            Map(r => r.AveragePrice, "PRA_AVERAGE_PRICE");
            Map(r => r.AveragePriceCurrency, "PRA_AVERAGE_PRICE_CURRENCY");
            Map(r => r.PackagingCost, "PRA_PACKAGING_COST");
            Map(r => r.PackagingCostCurrency, "PRA_PACKAGING_COST_CURRENCY");
        }
    }
}
