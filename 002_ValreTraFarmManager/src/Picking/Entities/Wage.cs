/*
 * Holds one picker's wage figures; TotalWeight and TotalValue add the bonus amounts to the base
 * amounts and ignore assignment.
 */
using System;
using ValreTra.FarmManager.Configuration.Data;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class Wage
	{
		public Guid PickerGuid { get; set; }
		public string PickerSticker { get; set; }
		public string PickerForename { get; set; }
		public string PickerSurname { get; set; }
		public decimal Weight { get; set; }
		public decimal Value { get; set; }
		public decimal BonusWeight { get; set; }
		public decimal BonusValue { get; set; }
		public int TimeInMinutes { get; set; }
		public decimal TotalWeight { get { return Weight + BonusWeight; } set { } }
		public decimal TotalValue { get { return Value + BonusValue; } set { } }
		public WorkTypeData WorkType { get; set; }
		/// <summary>
		/// Overtime minutes, ordinary minutes and calculated pay are nullable and may be absent,
		/// unlike TimeInMinutes.
		/// </summary>
		public int? OvertimeMinutes { get; set; }
		public int? OrdinaryMinutes { get; set; }
		public decimal? CalculatedPay { get; set; }
	}
}
