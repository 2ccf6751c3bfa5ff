/*
 * Request to store a setting value under a key; both are fixed at construction.
 * UpdateSettingRequestHandler updates the row with that key or inserts one for the user's farm.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Shell.Service
{
	public class UpdateSettingRequest : Request
	{
		public string Key
		{
			get;
			private set;
		}

		public string Value
		{
			get;
			private set;
		}

		public UpdateSettingRequest(string key, string value)
		{
			Key = key;
			Value = value;
		}
	}
}
