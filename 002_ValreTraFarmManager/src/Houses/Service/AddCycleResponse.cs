/*
 * Returns the newly created cycle to the caller.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Houses.Service
{
	public class AddCycleResponse : Response
	{
		public HouseCycleData Cycle { get; set; }
	}
}
