/*
 * Aggregates a picker's weekly AveragePickingRate entries over a period.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Entities
{
	/// <summary>
	/// Rate for a picker over a given period
	/// </summary>
	public class PickingRate : PickingRateBase
	{
		private List<AveragePickingRate> rates;

		public List<AveragePickingRate> Rates
		{
			get { return rates; }
			set { rates = value; }
		}

		public PickingRate()
		{
			Rates = new List<AveragePickingRate>();
		}

		public Guid PickerGuid { get; set; }
		public string Team { get; set; }
		public string Picker { get; set; }
		public double PeriodWeight { get; set; }
		public double PeriodValue { get; set; }
		public double PeriodArea { get; set; }
		public int PeriodTime { get; set; }
		public double PeriodWeightPerHour { get; set; }
		public double PeriodValuePerHour { get; set; }
		public double PeriodWeightPerMeter { get; set; }
		public double PeriodValuePerMeter { get; set; }

		public override void Calculate()
		{
			// Resets the period sums, then adds each week's weight, value and area and has each
			// week compute its own rates and start date.
			PeriodWeight = 0;
			PeriodValue = 0;
			PeriodArea = 0;
			foreach (var rate in Rates)
			{
				PeriodWeight += rate.Weight;
				PeriodValue += rate.Value;
				PeriodArea += rate.Area;
				rate.Calculate();
			}
			// PeriodTime is in minutes, so 300 weight over 600 minutes gives 30 per hour; a zero
			// time or area leaves the earlier rates unchanged.
			var p = Convert.ToDouble(PeriodTime);
			if (p != 0)
			{
				PeriodWeightPerHour = (PeriodWeight / p) * 60;
				PeriodValuePerHour = (PeriodValue / p) * 60;
			}
			if (PeriodArea != 0)
			{
				PeriodWeightPerMeter = PeriodWeight / PeriodArea;
				PeriodValuePerMeter = PeriodValue / PeriodArea;
			}
			// The base call works from this object's own Weight, Value, Area and Time, not from
			// the period sums.
			base.Calculate();
		}
	}
}
