/*
 * Holds a team's weight statistics, rounding stored weights to one decimal place and deriving
 * per-hour rates from nullable per-minute rates.
 */
namespace ValreTra.FarmManager.Picking.Entities
{
	public class PickingRateStats
	{
		private double averageWeight;
		private double maxWeight;
		private double minWeight;
		private string team;
		private const double hour = 60;

		public string Team
		{
			// Never returns null; an unset team reads as an empty string.
			get { return team ?? string.Empty; }
			set { team = value; }
		}

		public double AverageWeight
		{
			get { return averageWeight; }
			// Rounded on assignment, so 12.34 is stored as 12.3.
			set { averageWeight = System.Math.Round(value, 1); }
		}

		public double MaxWeight
		{
			get { return maxWeight; }
			set { maxWeight = System.Math.Round(value, 1); }
		}

		public double MinWeight
		{
			get { return minWeight; }
			set { minWeight = System.Math.Round(value, 1); }
		}

		public double? AverageWeightPerMinute { get; set; }
		public double? MinWeightPerMinute { get; set; }
		public double? MaxWeightPerMinute { get; set; }

		public double AverageWeightPerHour
		{
			// A per-minute rate of 0.52 gives 31.2 per hour; a missing rate gives zero, and the
			// setter discards any assignment.
			get { return AverageWeightPerMinute.HasValue ? System.Math.Round(AverageWeightPerMinute.Value * hour, 1) : 0; }
			set { }
		}

		public double MinWeightPerHour
		{
			get { return MinWeightPerMinute.HasValue ? System.Math.Round(MinWeightPerMinute.Value * hour, 1) : 0; }
			set { }
		}

		public double MaxWeightPerHour
		{
			get { return MaxWeightPerMinute.HasValue ? System.Math.Round(MaxWeightPerMinute.Value * hour, 1) : 0; }
			set { }
		}
	}
}
