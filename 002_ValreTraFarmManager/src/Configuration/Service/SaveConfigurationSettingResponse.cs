/*
 * Empty response returned once all the email settings have been written.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class SaveConfigurationSettingResponse : Response
    {
    }
}
