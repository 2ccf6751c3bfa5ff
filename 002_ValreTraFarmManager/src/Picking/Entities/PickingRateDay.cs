/*
 * A day's weight and minutes; WeightPerHour is zero when no time is recorded.
 */
namespace ValreTra.FarmManager.Picking.Entities
{
	public class PickingRateDay
	{
		public decimal Weight { get; set; }
		public int Time { get; set; }

		public decimal WeightPerHour
		{
			get
			{
				return (Time != 0) ? Weight / (Time / new decimal(60)) : 0;
			}
		}
	}
}
