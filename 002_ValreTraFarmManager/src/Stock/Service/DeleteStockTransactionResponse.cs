/*
 * Empty response returned after a stock transaction is deleted.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class DeleteStockTransactionResponse : Response
    {
    }
}
