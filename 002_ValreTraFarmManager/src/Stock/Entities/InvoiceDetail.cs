/*
 * Holds one invoice line for a product, with quantity, per-unit value and per-unit weight. Total
 * and ValuePerLb are worked out on each read, and their empty setters exist only so bindings can
 * attach.
 */
using System;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Stock.Entities
{
    public class InvoiceDetail
    {
        public Guid ContactGuid { get; set; }

        public Guid TransactionGuid { get; set; }

        public string Reference { get; set; }

        public DateTime Date { get; set; }

        public DateTime? IntakeDate { get; set; }

        public Guid ProductGuid { get; set; }

        public string Code { get; set; }

        public int Quantity { get; set; }

        public int CrateSize { get; set; }

        public decimal UnitValue { get; set; }

        public decimal UnitWeight { get; set; }

        public ProductData Product { get; set; }

        public decimal Total
        {
            // For example, 12 units at a UnitValue of 1.50 give a Total of 18.00.
            get { return Quantity * UnitValue; }
            set { /* required for binding */ }
        }

        public decimal ValuePerLb
        {
            // UnitWeight is scaled by LbsInKg into pounds, so this gives the unit value per pound.
            get { return UnitValue / (UnitWeight * WeightExtensions.LbsInKg); }
            set { /* required for binding */ }
        }
    }
}
