/*
 * Empty response returned after a transaction is verified.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class VerifyStockTransactionResponse : Response
    {
    }
}
