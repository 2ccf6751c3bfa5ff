/*
 * Empty responses returned by the picker activation and deactivation handlers.
 */
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
		public class ActivatePickerResponse : Response
		{

		}

		public class DeactivatePickerResponse : Response
		{

		}
}
