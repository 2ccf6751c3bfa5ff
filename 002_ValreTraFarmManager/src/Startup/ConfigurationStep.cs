using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Startup
{
    /// <summary>
    /// Points the client at the farm's server stored in the device settings, or at the default
    /// server name when none is stored.
    /// </summary>
    public class ConfigurationStep : ProcedureStepBase
    {
        public override void Initialize()
        {
            var settings = ServiceLocator.Current.GetInstance<ILocalSettings>();
            var name = settings.AsString(ConfigurationService.NameKey);
            ServiceLocator.Current.GetInstance<IConfigurationService>().UpdateConfiguration(
                new DeviceConfiguration(string.IsNullOrWhiteSpace(name) ? ConfigurationService.DefaultNameValue : name, settings.AsBoolean(ConfigurationService.SecuredKey)));
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            procedure.Next();
        }
    }
}
