/*
 * Answers a stock take request with every row of the Stock table, newest date first. The
 * per-product details of each take are not loaded.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetStockTakesRequestHandler : DatabaseRequestHandler<GetStockTakesRequest, GetStockTakesResponse>
    {
        public GetStockTakesRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetStockTakesResponse Handle(GetStockTakesRequest request)
        {
            return new GetStockTakesResponse
            {
                Stock = Database.Query<StockData>("SELECT * FROM Stock ORDER BY STK_DATE desc")
            };
        }
    }
}
