/*
 * Empty response returned once a stock take has been saved.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class UpdateStockTakeResponse
        : Response
    {
    }
}
