/*
 * Carries no data; the save handler returns it after writing and tracking the forecast.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Planning.Service
{
    public class SaveCustomerForecastResponse : Response
    {

    }
}
