/*
 * Empty response returned after a picker is added and tracked.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
		public class AddPickerResponse : Response
		{

		}
}
