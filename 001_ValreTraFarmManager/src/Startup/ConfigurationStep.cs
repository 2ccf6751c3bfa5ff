using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Startup
{
    /// <summary>
    /// Hands the configuration service the farm's server from the Server_Name and
    /// Server_IsSecured settings, so that the mobile server is set up before the account steps
    /// use it.
    /// </summary>
    public class ConfigurationStep : ProcedureStepBase
    {
        private const string NameKey = "Server_Name";
        private const string SecuredKey = "Server_IsSecured";

        public override void Initialize()
        {
            var settings = ServiceLocator.Current.GetInstance<ILocalSettings>();
            var serverName = settings.AsString(NameKey);
            var isSecured = settings.AsBoolean(SecuredKey);

            // Until the device settings hold a server, the app's own settings (the user settings
            // in FarmManager.exe.config) give it, and failing those the service's default name.
            if (string.IsNullOrWhiteSpace(serverName))
            {
                serverName = Properties.Settings.Default.Server_Name;
                isSecured = Properties.Settings.Default.Server_IsSecured;
            }

            if (string.IsNullOrWhiteSpace(serverName))
            {
                serverName = ConfigurationService.DefaultNameValue;
            }

            var configurationService = ServiceLocator.Current.GetInstance<IConfigurationService>();
            configurationService.UpdateConfiguration(new DeviceConfiguration(serverName.Trim(), isSecured));
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            procedure.Next();
        }
    }
}
