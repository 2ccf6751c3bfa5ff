/*
 * Response that carries the loaded stock transaction, or null when none matched.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadStockTransactionResponse : Response
	{
		public StockTransactionData Transaction { get; set; }

		public LoadStockTransactionResponse()
		{
		}
	}
}
