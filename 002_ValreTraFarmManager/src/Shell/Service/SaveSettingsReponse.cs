/*
 * Response type with no members beyond those of Response.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Shell.Service
{
	public class SaveSettingsReponse : Response
	{
		public SaveSettingsReponse()
		{
		}
	}
}
