/*
 * Carries one ProductData in a settable property and nothing else.
 */
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking
{
	public class ProductActivated
	{
		public ProductData Product
		{
			get;
			set;
		}
	}
}
