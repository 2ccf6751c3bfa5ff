/*
 * Response that carries a list of stock transactions and a list of products; both lists are set
 * only through the constructor and stay null when the parameterless constructor is used.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
	public class GetStockTransactionsResponse : Response
	{
		public List<StockTransactionData> Transactions { get; private set; }

		public List<ProductData> Products { get; private set; }


		public GetStockTransactionsResponse()
		{

		}

		/// <summary>
		/// Either argument may be left out, and the matching property then stays null rather than
		/// becoming an empty list.
		/// </summary>
		public GetStockTransactionsResponse(List<StockTransactionData> transactions = null, List<ProductData> products = null)
		{
			this.Transactions = transactions;

			this.Products = products;
		}
	}
}
