/*
 * Empty response returned once a product and its audit are added.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
		public class AddProductResponse : Response
		{

		}
}
