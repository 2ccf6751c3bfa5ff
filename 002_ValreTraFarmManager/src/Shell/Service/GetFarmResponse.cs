/*
 * Response holding the loaded FarmData, which is null when no farm was found.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Shell.Service
{
	public class GetFarmResponse : Response
	{
		public FarmData Farm
		{
			get;
			set;
		}

		public GetFarmResponse()
		{
		}
	}
}
