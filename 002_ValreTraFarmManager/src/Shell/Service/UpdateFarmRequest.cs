/*
 * Request carrying the FarmData that FarmService.Update sends to be saved.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Shell.Service
{
	public class UpdateFarmRequest : Request
	{
		public FarmData Farm
		{
			get;
			set;
		}

		public UpdateFarmRequest()
		{
		}
	}
}
