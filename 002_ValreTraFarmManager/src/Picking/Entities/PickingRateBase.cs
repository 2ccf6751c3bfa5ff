/*
 * Holds weight, value, area and time figures and derives per-hour and per-metre rates from them;
 * the target figures are stored but not used here.
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
	/// <summary>
	/// Rate for a picker over a given period
	/// </summary>
	public class PickingRateBase
	{
		public double Weight { get; set; }
		public double Value { get; set; }
		public double Area { get; set; }
		public int Time { get; set; }
		public double WeightPerHour { get; set; }
		public double ValuePerHour { get; set; }
		public double WeightPerMeter { get; set; }
		public double ValuePerMeter { get; set; }
		public double TargetWeight { get; set; }
		public double TargetWeightPerHour { get; set; }
		public double TargetValuePerHour { get; set; }

		public virtual void Calculate()
		{
			// Time is in minutes, so 45 weight over 90 minutes gives 30 per hour; a zero time or
			// area skips that pair and keeps the old values.
			var t = Convert.ToDouble(Time);
			if (t != 0)
			{
				WeightPerHour = (Weight / t) * 60;
				ValuePerHour = (Value / t) * 60;
			}
			if (Area != 0)
			{
				WeightPerMeter = Weight / Area;
				ValuePerMeter = Value / Area;
			}
		}
	}
}
