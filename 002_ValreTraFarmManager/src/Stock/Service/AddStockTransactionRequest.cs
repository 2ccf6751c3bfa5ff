/*
 * Records a stock transaction with its details and totals, pricing each total from the contact's
 * active product entries. The handler first loads the linked contact, if any, and indexes its
 * active products by ProductGuid. It then stamps the transaction with a new Guid, the user's
 * FarmGuid and the current time, sums detail values into the header Value and copies grade prices
 * onto matching totals. The header is inserted and tracked before its details and totals, each of
 * which is inserted and tracked against the header Guid. StockTransactionAdded is published last
 * with the filled-in transaction.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Infrastructure.Events;

namespace ValreTra.FarmManager.Stock.Service
{
    public class AddStockTransactionRequest : Request
    {
        public StockTransactionData Transaction { get; private set; }

        public AddStockTransactionRequest(StockTransactionData transaction)
        {
            Transaction = transaction;
        }

        /// <summary>
        /// Marks this request with SyncDirection.Up.
        /// </summary>
        public override SyncDirection? SyncDirection => ValreTra.FarmManager.Sync.SyncDirection.Up;
    }

    public class AddStockTransactionRequestHandler
        : DatabaseRequestHandler<AddStockTransactionRequest, AddStockTransactionResponse>
    {
        private readonly IUserService userservice;
        private readonly IChangeTracker tracker;
        private readonly IEventAggregator aggregator;

        public AddStockTransactionRequestHandler(IDatabase database, IUserService userservice, IChangeTracker tracker, IEventAggregator aggregator)
            : base(database)
        {
            this.userservice = userservice;
            this.tracker = tracker;
            this.aggregator = aggregator;
        }

        public override AddStockTransactionResponse Handle(AddStockTransactionRequest request)
        {
            // With no ContactGuid no contact is loaded and the price lookup below stays empty, so
            // no total gets prices from a contact.
            ContactData contact = request.Transaction.ContactGuid != null
                ? Execute<LoadContactRequest, LoadContactResponse>(new LoadContactRequest(request.Transaction.ContactGuid.Value)).Contact
                : null;

            var products = new Dictionary<Guid, ContactProductData>();
            if (contact != null)
            {
                foreach (var product in contact.Products)
                {
                    if (product.Active)
                    {
                        products[product.ProductGuid] = product;
                    }
                }
            }

            var stockData = request.Transaction;
            stockData.Guid = Guid.NewGuid();
            stockData.FarmGuid = userservice.User.FarmGuid;
            stockData.CreatedDate = DateTime.Now;
            // Value is reset before summing, so any value the caller set is replaced by the sum of
            // the detail values.
            stockData.Value = 0;

            // Summing here, before the header is inserted, puts the total of the detail values
            // into the header row and its tracked change.
            foreach (var unit in stockData.Details)
            {
                unit.Guid = Guid.NewGuid();
                unit.StockTransactionGuid = stockData.Guid;
                stockData.Value += unit.Value;
            }

            foreach (var unit in stockData.Totals)
            {
                unit.Guid = Guid.NewGuid();
                unit.StockTransactionGuid = stockData.Guid;
                ContactProductData productData;
                // The lookup is keyed by product, so a total whose product the contact has no
                // active entry for is left unpriced.
                if (products.TryGetValue(unit.ProductGuid, out productData))
                {
                    // A null price on the contact entry becomes 0, e.g. Value 1.20 with
                    // Grade2Value null gives Grade1Price 1.20 and Grade2Price 0.
                    unit.Grade1Price = productData.Value ?? 0;
                    unit.Grade2Price = productData.Grade2Value ?? 0;
                    unit.Grade3Price = productData.Grade3Value ?? 0;
                }
            }

            // A zero or null total is stored as null: details worth 5 and -5 sum to 0, so Value
            // becomes null and STN_VALUE is tracked as null.
            if ((stockData.Value ?? 0) == 0)
            {
                stockData.Value = null;
            }

            // The header row goes in before any detail or total row that refers to its Guid.
            Database.Insert(stockData);

            Change change = new Change { TableName = "StockTransaction", ChangeType = ChangeType.Insert, Priority = ChangePriority.Normal };
            change.Changes["STN_GUID"] = stockData.Guid;
            change.Changes["STN_FRM_GUID"] = stockData.FarmGuid;
            change.Changes["STN_CON_GUID"] = stockData.ContactGuid;
            change.Changes["STN_REFERENCE"] = stockData.Reference;
            change.Changes["STN_STATUS"] = stockData.Status;
            change.Changes["STN_DIRECTION"] = stockData.Direction;
            // CreatedDate was set from DateTime.Now, so it is local time.
            change.Changes["STN_CREATED_DATE"] = stockData.CreatedDate;
            // Date.Date drops the time of day, so the tracked STN_DATE is midnight of the
            // transaction date, while the inserted row keeps Date as the object holds it.
            change.Changes["STN_DATE"] = stockData.Date.Date;
            change.Changes["STN_WEIGHT"] = stockData.Weight;
            change.Changes["STN_VALUE"] = stockData.Value;
            change.Changes["STN_CURRENCY"] = stockData.Currency;
            change.Changes["STN_EXCHANGE_RATE"] = stockData.ExchangeRate;
            change.Changes["STN_INTAKE_DATE"] = stockData.IntakeDate;
            change.Changes["STN_NOTES"] = stockData.Notes;
            tracker.Track(change);

            foreach (var transactionDetail in stockData.Details)
            {
                transactionDetail.Guid = Guid.NewGuid();
                transactionDetail.StockTransactionGuid = stockData.Guid;
                // Each detail is inserted and tracked in the same pass, so its row and change
                // share the Guid set just above.
                Database.Insert(transactionDetail);

                Change detailChange = new Change { ChangeType = ChangeType.Insert, Priority = ChangePriority.Normal, TableName = "StockTransactionDetail" };
                detailChange.Changes["STD_GUID"] = transactionDetail.Guid;
                detailChange.Changes["STD_STN_GUID"] = transactionDetail.StockTransactionGuid;
                detailChange.Changes["STD_PRD_GUID"] = transactionDetail.ProductGuid;
                detailChange.Changes["STD_PRA_GUID"] = transactionDetail.ProductAuditGuid;
                // A null pallet is tracked as an empty string; the inserted row keeps the pallet
                // as the object holds it.
                detailChange.Changes["STD_PALLET"] = transactionDetail.Pallet ?? "";
                detailChange.Changes["STD_CRATE_QUANTITY"] = transactionDetail.CrateQuantity;
                detailChange.Changes["STD_CRATE_SIZE"] = transactionDetail.CrateSize;
                detailChange.Changes["STD_QUANTITY"] = transactionDetail.Quantity;
                detailChange.Changes["STD_UNIT_VALUE"] = transactionDetail.UnitValue;
                detailChange.Changes["STD_UNIT_WEIGHT"] = transactionDetail.UnitWeight;
                detailChange.Changes["STD_CODE"] = transactionDetail.ProductCode;
                tracker.Track(detailChange);
            }

            foreach (var totalData in stockData.Totals)
            {
                totalData.Guid = Guid.NewGuid();
                totalData.StockTransactionGuid = stockData.Guid;
                // Totals are inserted after the details, each linked to the header through
                // StockTransactionGuid.
                Database.Insert(totalData);

                Change totalChange = new Change { ChangeType = ChangeType.Insert, Priority = ChangePriority.Normal, TableName = "StockTransactionTotal" };
                totalChange.Changes["STT_GUID"] = totalData.Guid;
                totalChange.Changes["STT_STN_GUID"] = totalData.StockTransactionGuid;
                totalChange.Changes["STT_PRD_GUID"] = totalData.ProductGuid;
                totalChange.Changes["STT_PRA_GUID"] = totalData.ProductAuditGuid;
                totalChange.Changes["STT_CODE"] = totalData.ProductCode;
                totalChange.Changes["STT_CRATE_QUANTITY"] = totalData.CrateQuantity;
                totalChange.Changes["STT_CRATE_SIZE"] = totalData.CrateSize;
                totalChange.Changes["STT_QUANTITY"] = totalData.Quantity;
                totalChange.Changes["STT_UNIT_VALUE"] = totalData.UnitValue;
                totalChange.Changes["STT_UNIT_WEIGHT"] = totalData.UnitWeight;
                // Grade prices here are the ones copied from the contact above, or whatever the
                // total already held when no active entry matched its product.
                totalChange.Changes["STT_GRADE_1_PRICE"] = totalData.Grade1Price;
                totalChange.Changes["STT_GRADE_1_QUANTITY"] = totalData.Grade1Quantity;
                totalChange.Changes["STT_GRADE_2_PRICE"] = totalData.Grade2Price;
                totalChange.Changes["STT_GRADE_2_QUANTITY"] = totalData.Grade2Quantity;
                totalChange.Changes["STT_GRADE_REJECT_QUANTITY"] = totalData.GradeRejectQuantity;
                totalChange.Changes["STT_GRADE_TOTAL_VALUE"] = totalData.GradeTotalValue;
                tracker.Track(totalChange);
            }

            // Published after all inserts and tracks, so subscribers get the transaction with its
            // Guids, FarmGuid, CreatedDate and Value filled in.
            aggregator.Publish(new StockTransactionAdded(stockData));

            return new AddStockTransactionResponse();
        }
    }

    public class AddStockTransactionResponse : Response
    {
    }
}
