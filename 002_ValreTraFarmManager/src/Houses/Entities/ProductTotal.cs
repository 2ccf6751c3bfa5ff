/*
 * Holds quantity, weight, price, grade breakdowns and value totals for one product, and serves as
 * the base of house and picker totals. Percentage can be set only through SetPercentage and
 * ProductCode only inside its assembly. ProductCategory substitutes a fixed label when empty.
 */
using System;

namespace ValreTra.FarmManager.Houses.Entities
{
    public class ProductTotal
    {
        private string productCategory;

        public Guid ProductGuid { get; set; }
        public string ProductName { get; set; }
        public decimal ProductWeight { get; set; }
        public int ProductOrder { get; set; }
        public Guid? ContactProductGuid { get; set; }
        public int CrateSize { get; set; }
        public decimal CrateQuantity { get; set; }
        public decimal Quantity { get; set; }
        public decimal Weight { get; set; }

        public decimal ProductPrice { get; set; }
        public string ProductPriceCurrency { get; set; }

        public decimal Percentage { get; private set; }

        public decimal Grade1Quantity { get; set; }
        public decimal Grade1Weight { get; set; }
        public decimal Grade1Percentage { get; set; }

        public decimal Grade2Quantity { get; set; }
        public decimal Grade2Weight { get; set; }
        public decimal Grade2Percentage { get; set; }

        public decimal GradeRejectQuantity { get; set; }
        public decimal GradeRejectWeight { get; set; }
        public decimal GradeRejectPercentage { get; set; }

        public string ProductCategory
        {
            get
            {
                // Null, empty and whitespace categories all read back as "No Category", while the
                // setter stores the raw value, so grouping by this property puts them together.
                if (string.IsNullOrWhiteSpace(this.productCategory))
                {
                    return "No Category";
                }

                return productCategory;
            }
            set
            {
                this.productCategory = value;
            }
        }

        public string ProductSubCategory { get; set; }

        public decimal Grade1TotalValue { get; set; }
        public decimal Grade2TotalValue { get; set; }
        public decimal Grade3TotalValue { get; set; }
        public int Grade3Quantity { get; set; }
        public decimal TotalValue { get; set; }
        public string ProductCode { get; internal set; }

        /// <summary>
        /// Returns Quantity times ProductWeight without changing Weight; for example, 12 items of
        /// 0.25 give 3.
        /// </summary>
        public decimal CalculateWeight()
        {
            return this.Quantity * ProductWeight;
        }

        public void SetPercentage(decimal totalweight)
        {
            // A zero or negative total leaves Percentage unchanged. Example: total 200 and Weight
            // 50 give 100 / 200 * 50 = 25.
            if (totalweight > 0)
            {
                Percentage = new decimal(100) / totalweight * Weight;
            }
        }
    }

}
