/*
 * Value holds the setting text, or null when no row exists for the key.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Shell.Service
{
	public class GetSettingResponse : Response
	{
		public string Value
		{
			get;
			set;
		}
	}
}
