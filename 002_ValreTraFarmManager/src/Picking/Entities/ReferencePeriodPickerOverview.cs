/*
 * Summarises one picker's pay over a reference period. Per-hour figures are recomputed whenever
 * minutes, weight, value, top-up or bonus is set. CompositeTotal adds value, top-up and bonus, and
 * Variance and VariancePerHour are computed on each read against Calculated. Records starts empty.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class ReferencePeriodPickerOverview
	{
		private int minutes;
		private decimal value;
		private decimal weight;
		private decimal variance;
		private decimal topup;
		private decimal bonus;

		public ReferencePeriodPickerOverview()
		{
			Records = new List<PayRecordData>();
		}

		public string PickerReference { get; set; }
		public string PickerSticker { get; set; }
		public string PickerName { get; set; }
		public string PickerSurname { get; set; }
		public PickerData Employee { get; set; }

		public int Minutes
		{
			get { return minutes; }
			set
			{
				// Minutes feeds both stored rates, so it recomputes both; each of the other
				// setters recomputes only the rate it affects.
				minutes = value;
				WeightPerHour = CalculateWeightPerHour();
				ValuePerHour = CalculateValuePerHour();
			}
		}

		public decimal Value
		{
			get { return value; }
			set
			{
				this.value = value;
				ValuePerHour = CalculateValuePerHour();
			}
		}

		public decimal Weight
		{
			get { return weight; }
			set
			{
				weight = value;
				WeightPerHour = CalculateWeightPerHour();
			}
		}

		public decimal Topup
		{
			get { return topup; }
			set
			{
				topup = value;
				ValuePerHour = CalculateValuePerHour();
			}
		}

		public decimal Statutory { get; set; }

		public decimal Calculated { get; set; }

		public decimal Bonus
		{
			get { return bonus; }
			set
			{
				bonus = value;
				ValuePerHour = CalculateValuePerHour();
			}
		}

		public decimal Variance
		{
			// Positive when the composite total exceeds the calculated pay; for example, value 80,
			// top-up 10 and bonus 10 against 90 calculated gives 10.
			get { return CompositeTotal - Calculated; }
		}

		public decimal WeightPerHour { get; private set; }

		public decimal ValuePerHour { get; private set; }

		public decimal VariancePerHour
		{
			get { return CalculateVariancePerHour(); }
		}

		public decimal CompositeTotal
		{
			get { return Value + Topup + Bonus; }
		}

		private decimal CalculateWeightPerHour()
		{
			// Gives zero when either minutes or weight is zero; otherwise divides the weight by
			// Minutes.ToHours().
			return Minutes != 0 && weight != 0 ? Weight / Minutes.ToHours() : 0;
		}

		private decimal CalculateValuePerHour()
		{
			// Returns zero when no minutes are recorded, so the division never runs with a zero
			// divisor.
			return Minutes != 0 ? CompositeTotal / Minutes.ToHours() : 0;
		}

		private decimal CalculateVariancePerHour()
		{
			return Minutes != 0 ? Variance / Minutes.ToHours() : 0;
		}

		public List<PayRecordData> Records { get; private set; }

		public Guid PickerGuid { get; set; }
	}
}
