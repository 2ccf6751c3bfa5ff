/*
 * Holds the stock takes returned for a stock take request, newest first.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetStockTakesResponse : Response
    {
        public List<StockData> Stock { get; set; }
    }
}
