/*
 * Weekly rate record whose Calculate runs the base rate maths, then sets Date from Year and Week.
 */
using System;

namespace ValreTra.FarmManager.Picking.Entities
{
	/// <summary>
	/// Averages for a week
	/// </summary>
	public class AveragePickingRate : PickingRateBase
	{
		public Guid PickerGuid { get; set; }
		public int Year { get; set; }
		public int Week { get; set; }
		public DateTime Date { get; set; }

		public override void Calculate()
		{
			base.Calculate();
			Date = WeekStart(Year, Week);
		}

		public static DateTime WeekStart(int year, int week)
		{
			var jan1 = new DateTime(year, 1, 4);
			// Steps back to the Sunday on or before the fourth of January, since DayOfWeek counts
			// Sunday as zero.
			jan1 = jan1.AddDays(-(int) jan1.DayOfWeek);
			return jan1.AddDays(7 * (week - 1));
		}
	}
}
