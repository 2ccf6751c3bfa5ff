/*
 * Empty response returned after a product is deactivated and tracked.
 */
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
		public class DeactivateProductResponse : Response
		{

		}
}
