/*
 * Groups one house's overview data: its products, its pickers as a list plus a guid lookup, and a
 * product lookup.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class PickingOverviewKioskHouse
	{
		/// <summary>
		/// Pickers and PickerLookup start empty and cannot be replaced, while Products, Data and
		/// ProductLookup start null.
		/// </summary>
		public PickingOverviewKioskHouse()
		{
			Pickers = new List<PickingOverviewKioskPicker>();
			PickerLookup = new Dictionary<Guid, PickingOverviewKioskPicker>();
		}

		public string House { get; set; }
		public Guid HouseGuid { get; set; }
		public List<ProductData> Products { get; set; }
		public DateTime LastUpdatedTime { get; set; }
		public List<object> Data { get; set; }
		public List<PickingOverviewKioskPicker> Pickers { get; private set; }
		public Dictionary<Guid, PickingOverviewKioskPicker> PickerLookup { get; private set; }
		public Dictionary<Guid, ProductData> ProductLookup { get; set; }
	}
}
