/*
 * Holds one picker's seven daily rate entries and a week total, which can be reached by name or by
 * a zero-based index.
 */
using System;
using System.Linq;

namespace ValreTra.FarmManager.Picking.Entities
{
	public class PickingRateWeek
	{
		/// <summary>
		/// The array holds the same day objects as DayOne to DaySeven, so a change made through
		/// either path is seen by both.
		/// </summary>
		private readonly PickingRateDay[] days = new PickingRateDay[7];

		public PickingRateWeek()
		{
			DayOne = new PickingRateDay();
			DayTwo = new PickingRateDay();
			DayThree = new PickingRateDay();
			DayFour = new PickingRateDay();
			DayFive = new PickingRateDay();
			DaySix = new PickingRateDay();
			DaySeven = new PickingRateDay();
			WeekTotal = new PickingRateDay();
			days[0] = DayOne;
			days[1] = DayTwo;
			days[2] = DayThree;
			days[3] = DayFour;
			days[4] = DayFive;
			days[5] = DaySix;
			days[6] = DaySeven;
		}

		public Guid PickerGuid { get; set; }
		public string PickerName { get; set; }
		public string PickerSticker { get; set; }
		public PickingRateDay DayOne { get; private set; }
		public PickingRateDay DayTwo { get; private set; }
		public PickingRateDay DayThree { get; private set; }
		public PickingRateDay DayFour { get; private set; }
		public PickingRateDay DayFive { get; private set; }
		public PickingRateDay DaySix { get; private set; }
		public PickingRateDay DaySeven { get; private set; }
		public PickingRateDay WeekTotal { get; private set; }
		/// <summary>
		/// Valid indexes are 0 to 6; any other index throws from the array.
		/// </summary>
		public PickingRateDay this[int day] => days[day];

		/// <summary>
		/// WeekTotal is not updated automatically; call this after changing any day.
		/// </summary>
		public void RefreshTotal()
		{
			WeekTotal.Time = days.Sum(d => d.Time);
			WeekTotal.Weight = days.Sum(d => d.Weight);
		}
	}
}
