/*
 * Builds a stock reconciliation for a period from an opening stock take, an optional closing take
 * and the movements between them. The period starts at the opening take and ends today or at the
 * closing take, shifted by a day according to each take's StartOfDay flag. Inbound movements start
 * with one synthetic picking entry summed from house totals, followed by stored inbound
 * transactions from a GetStockTransactionsRequest. Outbound transactions use the same request with
 * the Out direction.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetStockRequestHandler : DatabaseRequestHandler<GetStockRequest, GetStockResponse>
    {
        public GetStockRequestHandler(IDatabase database) : base(database)
        {
            ReadOnly = true;
        }

        public override GetStockResponse Handle(GetStockRequest request)
        {
            var productsResponse = Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest());

            var response = new GetStockResponse();
            response.Products = productsResponse.Products;

            var expectedDate = DateTime.Now.Date;

            response.OpeningStock = Database.Get<StockData>(request.FromStockGuid);
            // A missing opening take returns a fresh empty response, so the product list loaded
            // above is dropped too.
            if (response.OpeningStock == null)
                return new GetStockResponse();

            LoadStockDetails(response.OpeningStock);

            //Start from the day after the opening stock date unless it was taken at start of day.
            var fromDate = response.OpeningStock.StartOfDay ? response.OpeningStock.Date : response.OpeningStock.Date.AddDays(1);
            // Example for the existing rule: an end-of-day take on the 10th gives a from date of
            // the 11th, and a start-of-day take keeps the 10th.
            var toDate = expectedDate;

            // A closing take is only used when current stock is not requested; an unknown
            // ToStockGuid leaves ClosingStock null and the period ending today.
            if (!request.CurrentStock)
            {
                if (request.ToStockGuid.HasValue)
                {
                    response.ClosingStock = Database.Get<StockData>(request.ToStockGuid.Value);
                    if (response.ClosingStock != null)
                    {
                        LoadStockDetails(response.ClosingStock);

                        // A start-of-day closing take on the 20th ends the period on the 19th, and
                        // an end-of-day one ends it on the 20th.
                        toDate = response.ClosingStock.StartOfDay ? response.ClosingStock.Date.AddDays(-1) : response.ClosingStock.Date;
                    }
                }
            }

            // The picking entry goes in first so it leads the inbound list.
            var pickingHouseTottotalTotal = GetPickingHouseTotalRequest(fromDate, toDate);
            response.StockInTransactions = new System.Collections.Generic.List<StockTransactionData>() { pickingHouseTottotalTotal };

            response.StockInTransactions.AddRange(Execute<GetStockTransactionsRequest, GetStockTransactionsResponse>(new GetStockTransactionsRequest(fromDate, toDate, StockTransactionDirection.In)).Transactions);
            response.StockOutTransactions = Execute<GetStockTransactionsRequest, GetStockTransactionsResponse>(new GetStockTransactionsRequest(fromDate, toDate, StockTransactionDirection.Out)).Transactions;

            return response;
        }

        /// <summary>
        /// Creates an inbound transaction dated at the period end, with per-product quantities from
        /// house total details and weight from house totals; a range with no house totals sums to
        /// null, which becomes 0.
        /// </summary>
        private StockTransactionData GetPickingHouseTotalRequest(DateTime fromDate, DateTime toDate)
        {
            var data = new StockTransactionData();

            data.Reference = "Picking";
            data.Date = toDate;
            data.Direction = StockTransactionDirection.In;

            data.Totals.AddRange(GetPickingDetails(fromDate, toDate));

            data.Weight = Database.ExecuteScalar<decimal?>("SELECT SUM(HTL_WEIGHT) FROM HouseTotal WHERE HTL_DATE >=? and HTL_DATE <=? ", fromDate, toDate) ?? 0;

            return data;
        }

        /// <summary>
        /// Both date bounds are inclusive, and the aliases map the columns onto
        /// StockTransactionTotalData.
        /// </summary>
        private System.Collections.Generic.IEnumerable<StockTransactionTotalData> GetPickingDetails(DateTime fromDate, DateTime toDate)
        {
            return Database.Query<StockTransactionTotalData>("SELECT HTD_PRD_GUID STT_PRD_GUID, SUM(HTD_QUANTITY) STT_QUANTITY, PRD_NAME ProductName FROM HouseTotalDetail inner join HouseTotal on htl_guid=htd_htl_guid inner join Product on prd_guid=htd_prd_guid where htl_date >=? and htl_date <=? GROUP BY HTD_PRD_GUID, PRD_NAME", fromDate, toDate);
        }

        /// <summary>
        /// Sums quantities per product, so two rows of 5 and 3 for one product give one detail of
        /// 8; rows are appended to any existing Details.
        /// </summary>
        private void LoadStockDetails(StockData stock)
        {
            stock.Details.AddRange(Database.Query<StockDetailData>("SELECT SKD_PRD_GUID, SUM(SKD_QUANTITY) AS SKD_QUANTITY FROM StockDetail WHERE SKD_STK_GUID=? GROUP BY SKD_PRD_GUID", stock.Guid));
        }
    }
}
