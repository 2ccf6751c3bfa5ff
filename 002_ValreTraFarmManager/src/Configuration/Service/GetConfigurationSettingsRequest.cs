using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    /// <summary>
    /// Carries no parameters; asks for the stored e-mail settings.
    /// </summary>
    public class GetConfigurationSettingsRequest : Request
    {
    }
}
