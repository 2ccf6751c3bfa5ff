/*
 * Plain record linking a picker and a date with an IsBonus flag.
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class PickerBonus
	{
		public Guid Guid { get; set; }
		public Guid PickerGuid { get; set; }
		public string PickerName { get; set; }
		public bool IsBonus { get; set; }
		public DateTime Date { get; set; }
	}
}
