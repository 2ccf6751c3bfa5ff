/*
 * One product or category line with quantity, crate count, unit weight and totals; category lines
 * leave CrateSize and Crates at zero.
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class ProductQuantity
	{
		public string Name { get; set; }
		public Guid ProductGuid { get; set; }
		public int CrateSize { get; set; }

		public int Quantity { get; set; }

		public decimal Crates { get; set; }

		public decimal Weight { get; set; }

		public decimal TotalWeight { get; set; }

		public decimal TotalValue { get; set; }
	}
}
