/*
 * Saves the server name and the secured flag to local settings under ConfigurationService's keys.
 * It then gives the configuration service a new DeviceConfiguration built from the same two
 * values, so the stored and current settings agree.
 */
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Shell.Service
{
	/// <summary>
	/// Stores the server settings on the device and points the client at that server.
	/// </summary>
	public class SaveSettingsRequestHandler : RequestHandler<SaveSettingsRequest, SaveSettingsReponse>
	{
		private readonly ILocalSettings localSettings;
		private readonly IConfigurationService configurationService;

		public SaveSettingsRequestHandler(ILocalSettings localSettings, IConfigurationService configurationService)
		{
			this.localSettings = localSettings;
			this.configurationService = configurationService;
		}

		public override SaveSettingsReponse Handle(SaveSettingsRequest request)
		{
			// The values are stored before the configuration is updated. If UpdateConfiguration
			// throws, the saved settings remain.
			localSettings.SaveString(ConfigurationService.NameKey, request.Settings.ServerName);
			localSettings.SaveBool(ConfigurationService.SecuredKey, request.Settings.IsSecured);
			configurationService.UpdateConfiguration(new DeviceConfiguration(request.Settings.ServerName, request.Settings.IsSecured));
			return new SaveSettingsReponse();
		}
	}
}
