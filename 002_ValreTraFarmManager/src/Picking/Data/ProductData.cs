/*
 * Describes a farm product: its name, weight, picking and bonus values, price with currency,
 * crate, category and machine details, and water weight. ProductDataMap maps the persisted fields
 * to the Product table. The members marked [Ignore] are left out of the map. These are the
 * computed percentage and per-weight figures, an audit link and the packaging links.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Packaging.Data;

namespace ValreTra.FarmManager.Picking.Data
{
    public class ProductData
    {
        private string priceCurrency;

        /// <summary>
        /// The link list starts empty and has a private setter, so callers can fill it but not
        /// replace it. New products count as picked by default.
        /// </summary>
        public ProductData()
        {
            PackagingLinks = new List<PackagingProductLinkData>();
            IsPicked = true;
        }

        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public string Name { get; set; }
        public decimal Weight { get; set; }

        public decimal PickingValue { get; set; }
        public decimal PickingBonusValue { get; set; }

        public decimal Price { get; set; }
        public string Code { get; set; }

        public string PriceCurrency
        {
            get { return priceCurrency; }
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

        public int Order { get; set; }
        public bool Active { get; set; }
        public bool HasCrate { get; set; }
        public int? CrateQuantity { get; set; }
        public bool IsPicked { get; set; }
        public bool IsPurchased { get; set; }
        public bool IsSold { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string Type { get; set; }
        public string SystemCode { get; set; }
        /// <summary>
        /// MachineEnabled starts as "N" and WaterWeight as zero, not null.
        /// </summary>
        public string MachineEnabled { get; set; } = "N";
        public decimal? WaterWeight { get; set; } = new decimal(0);

        [Ignore]
        public decimal WaterWeightPercentage
        {
            // Example: Weight 2.5 and WaterWeight 0.3 give 0.3 / 2.5 * 100 = 12.0000. A null
            // WaterWeight counts as 0. A zero Weight returns 0 instead of dividing by zero.
            get
            {
                if (Weight == 0) return 0;
                else
                    return Math.Round(((WaterWeight ?? 0) / Weight) * 100, 4, MidpointRounding.AwayFromZero);
            }
            // This computes WaterWeight from the current Weight, so Weight must be set first.
            // Example: with Weight 2.5, setting 12 gives 2.5 / 100 * 12 = 0.3. With Weight 0 the
            // result is 0.
            set
            {
                WaterWeight = Math.Round((Weight / 100) * value, 4, MidpointRounding.AwayFromZero);
            }
        }

        public decimal? AveragePrice { get; set; }
        public string AveragePriceCurrency { get; set; }

        public decimal? PackagingCost { get; set; }
        public string PackagingCostCurrency { get; set; }

        [Ignore]
        public decimal PickingValuePerWeight
        {
            // Zero or negative weight returns 0. Otherwise the value is 1/Weight times
            // PickingValue, rounded to 3 places with Math.Round's default to-even midpoint rule.
            // Example: Weight 4 and PickingValue 1 give 0.25 * 1 = 0.250.
            get
            {
                if (Weight > 0)
                {
                    return Math.Round((1/Weight)*PickingValue, 3);
                }
                else return 0;
            }
        }

        [Ignore]
        public decimal PricePerWeight
        {
            // Uses the same 1/Weight scaling as PickingValuePerWeight, but with Price. Example:
            // Weight 2 and Price 3 give 1.500, and a weight of 0 or less gives 0.
            get
            {
                if (Weight > 0)
                {
                    return Math.Round((1 / Weight) * Price, 3);
                }
                else return 0;
            }
        }
        /// <summary>
        /// Not mapped to any Product column. It is set outside this class.
        /// </summary>
        [Ignore]
        public Guid ProductAuditGuid { get; set; }

        [Ignore]
        public List<PackagingProductLinkData> PackagingLinks { get; private set; } 
    }

    /// <summary>
    /// Maps every stored property to a PRD-prefixed column. The computed and [Ignore] members have
    /// no entry.
    /// </summary>
    public class ProductDataMap : ClassMap<ProductData>
    {
        public ProductDataMap()
        {
            Table("Product");

            PrimaryKey(p => p.Guid, "PRD_GUID");
            Map(p => p.FarmGuid, "PRD_FRM_GUID");
            Map(p => p.Name, "PRD_NAME");
            Map(p => p.Weight, "PRD_WEIGHT");
            Map(p => p.PickingValue, "PRD_PICKING_VALUE");
            Map(p => p.PickingBonusValue, "PRD_PICKING_BONUS_VALUE");
            Map(p => p.Price, "PRD_PRICE");
            Map(p => p.Code, "PRD_CODE");
            Map(p => p.PriceCurrency, "PRD_PRICE_CURRENCY");
            Map(p => p.Order, "PRD_ORDER");
            Map(p => p.Active, "PRD_ACTIVE");
            Map(p => p.HasCrate, "PRD_HAS_CRATE");
            Map(p => p.CrateQuantity, "PRD_CRATE_QUANTITY");
            Map(p => p.IsPicked, "PRD_IS_PICKED");
            Map(p => p.IsPurchased, "PRD_IS_PURCHASED");
            Map(p => p.IsSold, "PRD_IS_SOLD");
            Map(p => p.Category, "PRD_CATEGORY");
            Map(p => p.SubCategory, "PRD_SUB_CATEGORY");
            Map(p => p.Type, "PRD_TYPE");
            Map(p => p.SystemCode, "PRD_SYSTEM_CODE");
            Map(p => p.MachineEnabled, "PRD_MACHINE_ENABLED");
            Map(p => p.WaterWeight, "PRD_WATER_WEIGHT");

            Map(p => p.AveragePrice, "PRD_AVERAGE_PRICE");
            Map(p => p.AveragePriceCurrency, "PRD_AVERAGE_PRICE_CURRENCY");
            Map(p => p.PackagingCost, "PRD_PACKAGING_COST");
            Map(p => p.PackagingCostCurrency, "PRD_PACKAGING_COST_CURRENCY");
        }
    }
}
