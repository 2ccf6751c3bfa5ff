/*
 * Request carrying a PickerData to activate. It overrides the base SyncDirection so this request
 * always reports Up.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
	public class ActivatePickerRequest : Request
	{
		public PickerData Picker
		{
				get;
				set;
		}

		public override SyncDirection? SyncDirection
		{
			get
			{
				return ValreTra.FarmManager.Sync.SyncDirection.Up;
			}
		}
	}
}
