/*
 * Holds one product's total within a stock transaction, mapped to the StockTransactionTotal table
 * by StockTransactionTotalDataMap. The three grade prices and four grade quantities sit in private
 * fields written only through SetGrading. SetGrading raises GradingChanged when a value really
 * changes, and ResetGradingChanged clears it. GetGradeValue turns the grades into a money value,
 * or uses the plain quantity and unit value when nothing is graded.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Stock.Data
{
    /// <summary>
    /// One product's total within a stock transaction, with its grading by quantity and price,
    /// stored in the StockTransactionTotal table.
    /// </summary>
    public class StockTransactionTotalData
    {
        /// <summary>
        /// Backing fields for the grade properties. They start at 0, so the first setter call with
        /// any non-zero value flags GradingChanged.
        /// </summary>
        private decimal grade1Price;
        private decimal grade2Price;
        private decimal grade3Price;
        private decimal grade1Quantity;
        private decimal grade2Quantity;
        private decimal grade3Quantity;
        private decimal gradeRejectQuantity;

        public Guid Guid { get; set; }

        public Guid StockTransactionGuid { get; set; }

        public Guid ProductGuid { get; set; }

        public Guid ProductAuditGuid { get; set; }

        public Guid? ContactProductGuid { get; set; }

        public string ProductCode { get; set; }

        /// <summary>
        /// Not nullable here, unlike on StockTransactionDetailData, so every total carries a crate
        /// count and size.
        /// </summary>
        public int CrateQuantity { get; set; }

        public int CrateSize { get; set; }

        public decimal Quantity { get; set; }

        public decimal UnitValue { get; set; }

        public decimal UnitWeight { get; set; }

        public decimal Grade1Price
        {
            get { return grade1Price; }
            set { SetGrading(ref grade1Price, value); }
        }

        public decimal Grade2Price
        {
            get { return grade2Price; }
            set { SetGrading(ref grade2Price, value); }
        }

        public decimal Grade3Price
        {
            get { return grade3Price; }
            set { SetGrading(ref grade3Price, value); }
        }

        public decimal Grade1Quantity
        {
            get { return grade1Quantity; }
            set { SetGrading(ref grade1Quantity, value); }
        }

        public decimal Grade2Quantity
        {
            get { return grade2Quantity; }
            set { SetGrading(ref grade2Quantity, value); }
        }

        public decimal Grade3Quantity
        {
            get { return grade3Quantity; }
            set { SetGrading(ref grade3Quantity, value); }
        }

        public decimal GradeRejectQuantity
        {
            get { return gradeRejectQuantity; }
            set { SetGrading(ref gradeRejectQuantity, value); }
        }

        /// <summary>
        /// A plain stored value; nothing in this class keeps it in step with GetGradeValue.
        /// </summary>
        public decimal GradeTotalValue { get; set; }

        /// <summary>
        /// Not stored; left without [Ignore] so a query selecting a ProductName column fills it.
        /// </summary>
        public string ProductName { get; set; }

        [Ignore]
        public string ProductCategory { get; set; }

        /// <summary>
        /// Set directly and not computed, unlike the Weight of a transaction line.
        /// </summary>
        [Ignore]
        public decimal Weight { get; set; }

        /// <summary>
        /// True once a grade price or quantity has changed since creation or the last
        /// ResetGradingChanged.
        /// </summary>
        [Ignore]
        public bool GradingChanged { get; private set; }

        /// <summary>
        /// Code that fills an instance and then wants to know about later edits calls this after
        /// filling. Filling the grade properties from 0 already flags a change.
        /// </summary>
        public void ResetGradingChanged()
        {
            GradingChanged = false;
        }

        /// <summary>
        /// Value of the total by grade, rejects earning nothing; an ungraded total is valued at
        /// quantity times unit value.
        /// </summary>
        public decimal GetGradeValue()
        {
            // Only the four quantities decide whether the total is graded. Prices set while all
            // quantities are 0 still give the ungraded value, e.g. Quantity 12 at UnitValue 1.50
            // gives 18.00.
            if (Grade1Quantity == 0 && Grade2Quantity == 0 && Grade3Quantity == 0 && GradeRejectQuantity == 0)
            {
                return Quantity * UnitValue;
            }
            // Rejects add nothing: Grade1 10 at 2.50, Grade2 4 at 1.00 and 3 rejects give 25.00 +
            // 4.00 = 29.00.
            return (Grade1Quantity * Grade1Price) + (Grade2Quantity * Grade2Price) + (Grade3Quantity * Grade3Price);
        }

        private void SetGrading(ref decimal field, decimal value)
        {
            // Decimal equality compares values, so setting 2.5 over 2.50 is no change and leaves
            // GradingChanged as it was.
            if (field == value) return;
            field = value;
            GradingChanged = true;
        }
    }

    public class StockTransactionTotalDataMap : ClassMap<StockTransactionTotalData>
    {
        public StockTransactionTotalDataMap()
        {
            Table("StockTransactionTotal");

            PrimaryKey(t => t.Guid, "STT_GUID");
            Map(t => t.StockTransactionGuid, "STT_STN_GUID").Indexed();
            Map(t => t.ProductGuid, "STT_PRD_GUID");
            Map(t => t.ProductAuditGuid, "STT_PRA_GUID");
            Map(t => t.ContactProductGuid, "STT_CPR_GUID");
            Map(t => t.ProductCode, "STT_CODE");
            Map(t => t.CrateQuantity, "STT_CRATE_QUANTITY");
            Map(t => t.CrateSize, "STT_CRATE_SIZE");
            Map(t => t.Quantity, "STT_QUANTITY");
            Map(t => t.UnitValue, "STT_UNIT_VALUE");
            Map(t => t.UnitWeight, "STT_UNIT_WEIGHT");
            Map(t => t.Grade1Price, "STT_GRADE_1_PRICE");
            Map(t => t.Grade1Quantity, "STT_GRADE_1_QUANTITY");
            Map(t => t.Grade2Price, "STT_GRADE_2_PRICE");
            Map(t => t.Grade2Quantity, "STT_GRADE_2_QUANTITY");
            Map(t => t.Grade3Price, "STT_GRADE_3_PRICE");
            Map(t => t.Grade3Quantity, "STT_GRADE_3_QUANTITY");
            Map(t => t.GradeRejectQuantity, "STT_GRADE_REJECT_QUANTITY");
            Map(t => t.GradeTotalValue, "STT_GRADE_TOTAL_VALUE");
        }
    }
}
