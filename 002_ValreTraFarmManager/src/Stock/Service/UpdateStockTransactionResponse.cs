/*
 * Empty response returned once a stock transaction update has finished.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class UpdateStockTransactionResponse
        : Response
    {
    }
}
