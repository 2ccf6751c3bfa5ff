/*
 * Carries the email configuration that GetConfigurationSettingsRequestHandler assembles from
 * individual settings.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class GetConfigurationSettingsResponse : Response
    {
        public global::FarmManager.Standard.Configuration.Entities.Setting Setting { get; set; }
    }
}
