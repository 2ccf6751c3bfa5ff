/*
 * Request with no parameters; the handler takes the farm from the logged-in user's FarmGuid.
 */
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell.Data;


namespace ValreTra.FarmManager.Shell.Service
{
	public class GetFarmRequest : Request
	{
		public GetFarmRequest()
		{
		}
	}
}
