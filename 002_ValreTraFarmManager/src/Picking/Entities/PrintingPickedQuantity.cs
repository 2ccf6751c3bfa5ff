/*
 * Flat record joining house, picker and product details with a picked quantity; the crate size is
 * nullable and paired with a has-crate flag.
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class PrintingPickedQuantity
	{
		public Guid HouseGuid { get; set; }

		public string HouseName { get; set; }

		public Guid PickerGuid { get; set; }

		public string PickerSticker { get; set; }

		public string PickerName { get; set; }

		public string PickerSurname { get; set; }

		public Guid ProductGuid { get; set; }

		public string ProductName { get; set; }

		public decimal ProductWeight { get; set; }

		public int? ProductCrateSize { get; set; }

		public bool ProductHasCrate { get; set; }

		public int Quantity { get; set; }
	}
}
