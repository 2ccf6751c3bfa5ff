/*
 * Saves a stock take to the database and records each write with the change tracker. It first
 * updates the stock header, then deletes every entry in request.Detail that has a Guid, then
 * tracks the header update. Last, it inserts or updates each of the stock's own details, giving
 * new ones a fresh Guid. Each tracked change carries the table name and column-keyed values
 * matching what was written.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    public class UpdateStockTakeRequestHandler : DatabaseRequestHandler<UpdateStockTakeRequest, UpdateStockTakeResponse>
    {
        private readonly IChangeTracker tracker;

        public UpdateStockTakeRequestHandler(IDatabase database, IChangeTracker tracker)
            : base(database)
        {
            this.tracker = tracker;
            // Set to false because Handle inserts, updates and deletes rows.
            ReadOnly = false;
        }

        public override UpdateStockTakeResponse Handle(UpdateStockTakeRequest request)
        {
            // The timestamp is set before the database update, so the saved row and the tracked
            // STK_UPDATED_DATE carry the same value.
            request.Stock.UpdatedDate = DateTime.Now;

            // Save stock
            Database.Update(request.Stock);

            // Delete any stock details that are getting removed
            foreach (var stockData in request.Detail.Where(stockData => stockData.Guid != Guid.Empty))
            {
                // Entries with an empty Guid are skipped here, since the save loop treats an empty
                // Guid as never inserted; each delete is tracked by SKD_GUID alone.
                Database.Delete(stockData);

                var change = new Change
                {
                    ChangeType = ChangeType.Delete,
                    Priority = ChangePriority.Normal,
                    TableName = "StockDetail"
                };
                change.Changes["SKD_GUID"] = stockData.Guid;

                tracker.Track(change);
            }

            var stockChange = new Change
            {
                ChangeType = ChangeType.Update,
                Priority = ChangePriority.Normal,
                TableName = "Stock"
            };
            // This change carries only the Guid, weight and updated date, so no other header field
            // is sent through it.
            stockChange.Changes["STK_GUID"] = request.Stock.Guid;
            stockChange.Changes["STK_WEIGHT"] = request.Stock.Weight;
            stockChange.Changes["STK_UPDATED_DATE"] = request.Stock.UpdatedDate;

            tracker.Track(stockChange);

            // Save stock details
            foreach (var stockData in request.Stock.Details)
            {
                // Each detail is tied to its parent before saving, so both the row and its change
                // carry the stock Guid.
                stockData.StockGuid = request.Stock.Guid;

                // An empty Guid marks a detail that has never been saved; it gets a new Guid
                // before the insert so the tracked insert carries the same key.
                if (stockData.Guid == Guid.Empty)
                {
                    stockData.Guid = Guid.NewGuid();
                    Database.Insert(stockData);

                    tracker.Track(BuildInsert(stockData));
                }
                else
                {
                    Database.Update(stockData);

                    tracker.Track(BuildUpdate(stockData));
                }
            }

            // Return the saved response
            var response = new UpdateStockTakeResponse();

            return response;
        }

        /// <summary>
        /// Differs from BuildUpdate only in ChangeType; both fill the same columns through
        /// AddValues.
        /// </summary>
        private Change BuildInsert(StockDetailData stockData)
        {
            var change = new Change
            {
                ChangeType = ChangeType.Insert,
                Priority = ChangePriority.Normal,
                TableName = "StockDetail"
            };

            AddValues(stockData, change);

            return change;
        }

        private Change BuildUpdate(StockDetailData stockData)
        {
            var change = new Change
            {
                ChangeType = ChangeType.Update,
                Priority = ChangePriority.Normal,
                TableName = "StockDetail"
            };

            AddValues(stockData, change);

            return change;
        }

        /// <summary>
        /// Writes the whole detail row into the change by column name, so inserts and updates both
        /// send every column.
        /// </summary>
        private static void AddValues(StockDetailData stockData, Change c)
        {
            c.Changes["SKD_GUID"] = stockData.Guid;
            c.Changes["SKD_STK_GUID"] = stockData.StockGuid;
            c.Changes["SKD_PALLET"] = stockData.Pallet;
            c.Changes["SKD_PRD_GUID"] = stockData.ProductGuid;
            c.Changes["SKD_PRA_GUID"] = stockData.ProductAuditGuid;
            c.Changes["SKD_CRATE_QUANTITY"] = stockData.CrateQuantity;
            c.Changes["SKD_CRATE_SIZE"] = stockData.CrateSize;
            c.Changes["SKD_QUANTITY"] = stockData.Quantity;
        }
    }
}
