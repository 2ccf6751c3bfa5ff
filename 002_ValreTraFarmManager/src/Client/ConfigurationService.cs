/*
 * Holds the last DeviceConfiguration and turns it into a MobileServerName on the shared
 * IMobileServer. UpdateConfiguration stores the config and applies it at once.
 */
using System;

namespace ValreTra.FarmManager.Client
{
	public class ConfigurationService : IConfigurationService
	{
		private readonly IMobileServer mobileServer;
		private DeviceConfiguration configuration;
		public const string NameKey = "Server_Name";
		public const string SecuredKey = "Server_IsSecured";
		public const string DefaultNameValue = "server";
		public const string DefaultInstanceValue = "live";

		public ConfigurationService(IMobileServer mobileServer)
		{
			this.mobileServer = mobileServer;
		}

		public void UpdateConfiguration(DeviceConfiguration config)
		{
			configuration = config;
			SetupMobileServer();
		}

		/// <summary>
		/// This can be called again to reapply the stored configuration. It throws if no
		/// configuration was ever given.
		/// </summary>
		public void SetupMobileServer() {
			if (configuration == null)
			{
				throw new Exception("Server not configured");
			}
            var serverName = new MobileServerName(configuration.ServerName, configuration.IsSecured);
            mobileServer.SetServerName(serverName);
		}
	}
}
