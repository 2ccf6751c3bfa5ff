/*
 * Work-type bonus variant holding a per-hour weight and a total weight, each paired with a boolean
 * flag.
 */
namespace ValreTra.FarmManager.Configuration.Entities
{
    public class PickRateBonus : WorkTypeBonus
    {
		public bool IsWeightPerHour { get; set; }
		public bool IsTotalWeight { get; set; }
		public decimal WeightPerHour { get; set; }	
		public decimal TotalWeight { get; set; }
    }
}
