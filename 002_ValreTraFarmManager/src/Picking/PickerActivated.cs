/*
 * Carries one PickerData in a settable property and nothing else.
 */
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking
{
	public class PickerActivated
	{
		public PickerData Picker
		{
			get;
			set;
		}
	}
}
