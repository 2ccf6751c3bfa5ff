/*
 * Request carrying the email Setting that SaveConfigurationSettingRequestHandler splits into
 * separate named settings.
 */
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Configuration.Service
{
    public class SaveConfigurationSettingRequest : Request
	{
	    public Setting Setting { get; set; }
	}
}
