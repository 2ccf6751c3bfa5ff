/*
 * Parameterless request for the name of the current user's farm.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Shell.Service
{
	public class GetFarmNameRequest : Request
	{
		public GetFarmNameRequest() { }
	}
}
