/*
 * Loads one stock take by Guid and fills in its detail rows, naming each row after its product,
 * which is looked up among all products including inactive ones.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;
using System.Linq;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Stock.Service
{
	public class LoadStockTakeRequestHandler : DatabaseRequestHandler<LoadStockTakeRequest, LoadStockTakeResponse>
	{
		public LoadStockTakeRequestHandler(IDatabase database)
			: base(database)
		{
			ReadOnly = true;
		}

		public override LoadStockTakeResponse Handle(LoadStockTakeRequest request)
		{
			var stock = Database.Get<StockData>(request.Guid);

			var products = Execute<Picking.Service.GetProductsRequest, Picking.Service.GetProductsResponse>(new Picking.Service.GetProductsRequest() { ActiveOnly = false });
			// ToDictionary throws on duplicate product Guids, and the indexer in the callback
			// throws if a detail names a product that is not in this dictionary.
			var productDict = products.Products.ToDictionary(p => p.Guid);

			// When the stock take is not found, the null-conditional skips the AddRange call and
			// its argument, so the detail query never runs and the response carries null.
			stock?.Details.AddRange(Database.Query<StockDetailData>("SELECT StockDetail.* FROM StockDetail where SKD_STK_GUID=?", (d) => {
                d.ProductName = productDict[d.ProductGuid].Name;
            }, request.Guid));
            
            return new LoadStockTakeResponse(stock);
		}
	}
}
