/*
 * Weight units offered: kilograms or pounds.
 */
namespace ValreTra.FarmManager.Shell.Data
{
	public enum WeightUnit
	{
		Kg,
		Lb
	}
}
