/*
 * Empty response returned by the product activation handler; it carries no data.
 */
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
		public class ActivateProductResponse : Response
		{

		}
}
