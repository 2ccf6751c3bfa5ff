/*
 * Result of a contact lookup: the matched contact, or null when none matched, together with the
 * product list the handler loaded.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadContactResponse : Response
	{
		public ContactData Contact { get; set; }

		public List<ProductData> Products { get; set; }

		public LoadContactResponse()
		{
		}
	}
}
