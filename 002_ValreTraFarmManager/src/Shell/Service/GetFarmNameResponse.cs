/*
 * Response with the farm name, empty when no farm row was found.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Shell.Service
{
	public class GetFarmNameResponse : Response
	{
		public string Name { get; set; }
	}
}
