/*
 * Request carrying a Settings object, which can only be set through the constructor.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Entites;

namespace ValreTra.FarmManager.Shell.Service
{
	public class SaveSettingsRequest : Request
	{
		public Settings Settings
		{
			get;
			private set;
		}

		public SaveSettingsRequest(Settings settings)
		{
			Settings = settings;
		}
	}
}
