/*
 * Request naming one setting key, which is fixed at construction and cannot change afterwards.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Shell.Service
{
	public class GetSettingRequest : Request
	{
		public string Key
		{
			get;
			private set;
		}

		public GetSettingRequest(string key)
		{
			Key = key;
		}
	}
}
