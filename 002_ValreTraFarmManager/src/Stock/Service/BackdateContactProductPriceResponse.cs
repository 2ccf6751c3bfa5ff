/*
 * Empty response returned once the backdated re-pricing has finished.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class BackdateContactProductPriceResponse : Response
    {
    }
}
