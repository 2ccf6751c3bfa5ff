/*
 * Declares an empty class with no members or behaviour.
 */
namespace ValreTra.FarmManager.Picking.Entities
{
	public class PayPeriodPicker
	{
	}
}
