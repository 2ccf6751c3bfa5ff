/*
 * Accumulates one picker's picked products. Each Add call keeps its own product line and adds to
 * the running weight and value totals. Category sums are merged by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class PickedQuantity
	{
		public PickedQuantity(PickerData picker)
		{
			Picker = picker;
			TotalWeight = 0;
			Products = new List<ProductQuantity>();
			Categories = new List<ProductQuantity>();
		}

		public PickerData Picker { get; private set; }

		public List<ProductQuantity> Products { get; private set; }

		public List<ProductQuantity> Categories { get; private set; }

		public decimal TotalWeight { get; set; }

		public decimal TotalValue { get; set; }

		public void Add(string productName, Guid productGuid, int crateSize, decimal productWeight, int quantity, decimal productValue)
		{
			var weight = productWeight * quantity;
			var value = productValue * quantity;
			// Crates can be fractional: 30 items in crates of 12 gives 2.5, while a crate size of
			// zero or less counts each item as one crate.
			var crates = crateSize > 0 ? (decimal)quantity / crateSize : quantity;
			TotalWeight += weight;
			TotalValue += value;
			Products.Add(new ProductQuantity { Name = productName, ProductGuid = productGuid, Weight = productWeight, CrateSize = crateSize, Crates = crates, Quantity = quantity, TotalWeight = weight, TotalValue = value });
		}

		/// <summary>
		/// Category sums do not change TotalWeight or TotalValue.
		/// </summary>
		public void AddCategory(string category, Guid productGuid, decimal productWeight, int quantity, decimal productValue)
		{
			// Null categories merge into the empty-named group; only the first product's guid and
			// unit weight are kept, and later calls add only to the quantity and totals.
			category = category ?? string.Empty;
			var productQuantity = Categories.FirstOrDefault(c => c.Name == category);
			if (productQuantity == null)
			{
				Categories.Add(new ProductQuantity { Name = category, ProductGuid = productGuid, Weight = productWeight, Quantity = quantity, TotalWeight = productWeight * quantity, TotalValue = productValue * quantity });
			}
			else
			{
				productQuantity.Quantity += quantity;
				productQuantity.TotalWeight += productWeight * quantity;
				productQuantity.TotalValue += productValue * quantity;
			}
		}
	}
}
