/*
 * One picker's overview row, with an amount per product guid in a dictionary that starts empty,
 * plus weight and value.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class PickingOverviewKioskPicker
	{
		public PickingOverviewKioskPicker()
		{
			Products = new Dictionary<Guid, decimal>();
		}
		public Guid Guid { get; set; }
		public string Name { get; set; }
		public Dictionary<Guid, decimal> Products { get; private set; }
		public decimal Weight { get; set; }
		public decimal Value { get; set; }
	}
}
