/*
 * Response that carries the loaded stock take, or null when the Guid matched nothing.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadStockTakeResponse : Response
	{
        public StockData Stock { get; private set; }

        public LoadStockTakeResponse()
		{

		}

        public LoadStockTakeResponse(StockData stock)
		{
            Stock = stock;
		}
	}
}
