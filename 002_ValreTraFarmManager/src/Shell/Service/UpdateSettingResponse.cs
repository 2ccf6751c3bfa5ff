/*
 * Response type with no members beyond those of Response; the handler returns it in every case.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Shell.Service
{
	public class UpdateSettingResponse : Response
	{
		public UpdateSettingResponse()
		{
		}
	}
}
