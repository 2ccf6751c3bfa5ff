/*
 * Holds one product line of a payslip, with nullable weights and values and string forms for
 * display.
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class PayslipProduct
	{
		public Guid Guid { get; set; }
		public string Name { get; set; }
		public decimal? Weight { get; set; }
		public decimal? BonusWeight { get; set; }
		public decimal? Value { get; set; }
		public decimal? BonusValue { get; set; }

		public string WeightString
		{
			// A missing amount yields an empty string; the two weights use plain ToString while
			// the two values use the currency format.
			get { return Weight.HasValue ? Weight.Value.ToString() : string.Empty; }
			set { }
		}

		public string BonusWeightString
		{
			get { return BonusWeight.HasValue ? BonusWeight.Value.ToString() : string.Empty; }
			set { }
		}

		public string ValueString
		{
			get { return Value.HasValue ? Value.Value.ToCurrencyString() : string.Empty; }
			set { }
		}

		public string BonusValueString
		{
			get { return BonusValue.HasValue ? BonusValue.Value.ToCurrencyString() : string.Empty; }
			set { }
		}
	}
}
