/*
 * Saves an edited stock transaction with its details and totals, tracking every database write as
 * a change for sync and then announcing the update through the event aggregator. Handle first
 * deletes the detail and total rows the request lists. It then loads the transaction's contact, if
 * any, to build a lookup of its active product prices. Details are saved through SaveDetail and
 * totals through SaveTotal, which fills grade prices from that lookup. Finally the transaction
 * header gets a new updated date, is saved and tracked, and StockTransactionUpdated is published.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Events;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class UpdateStockTransactionRequestHandler : DatabaseRequestHandler<UpdateStockTransactionRequest, UpdateStockTransactionResponse>
    {
        private readonly IChangeTracker tracker;

        private readonly IEventAggregator aggregator;

        public UpdateStockTransactionRequestHandler(IDatabase database,
                                                    IChangeTracker tracker,
                                                    IEventAggregator aggregator)
            : base(database)
        {
            ReadOnly = false;
            this.tracker = tracker;
            this.aggregator = aggregator;
        }

        public override UpdateStockTransactionResponse Handle(UpdateStockTransactionRequest request)
        {
            // Delete any details that are getting removed
            if (request.DetailsToDelete != null)
            {
                // Each deleted detail is tracked by STD_GUID alone; the null check above lets
                // callers pass no list.
                foreach (var detail in request.DetailsToDelete)
                {
                    Database.Delete(detail);

                    // Track
                    var deleteChange = new Change();
                    deleteChange.TableName = "StockTransactionDetail";
                    deleteChange.Priority   = ChangePriority.Normal;
                    deleteChange.ChangeType = ChangeType.Delete;
                    deleteChange.Changes.Add("STD_GUID", detail.Guid);

                    tracker.Track(deleteChange);
                }
            }

            // Delete any totals that are getting removed
            if (request.TotalsToDelete != null)
            {
                // Same as the detail deletes, keyed by STT_GUID.
                foreach (var total in request.TotalsToDelete)
                {
                    Database.Delete(total);

                    // Track
                    var deleteChange = new Change();
                    deleteChange.TableName  = "StockTransactionTotal";
                    deleteChange.Priority   = ChangePriority.Normal;
                    deleteChange.ChangeType = ChangeType.Delete;
                    deleteChange.Changes.Add("STT_GUID", total.Guid);

                    tracker.Track(deleteChange);
                }
            }

            // With no ContactGuid the contact stays null and the lookup below stays empty, so
            // SaveTotal leaves every total's grade prices as they are.
            var contact = request.Transaction.ContactGuid.HasValue
                ? Execute<LoadContactRequest, LoadContactResponse>(new LoadContactRequest(request.Transaction.ContactGuid.Value)).Contact
                : null;

            var lookup = new Dictionary<Guid, ContactProductData>();

            if (contact != null)
            {
                // Only active contact products enter the lookup, and if two share a product Guid
                // the later one wins.
                foreach (var cp in contact.Products)
                    if (cp.Active)
                        lookup[cp.ProductGuid] = cp;
            }

            // Details
            foreach (var det in request.Transaction.Details)
            {
                // SaveDetail sets each detail's parent Guid, and its own Guid when new, before the
                // row is written and tracked.
                SaveDetail(request, det);
            }

            // Summaries
            foreach (var total in request.Transaction.Totals)
            {
                // Totals are saved after details but before the header, each using the contact
                // product lookup built above.
                SaveTotal(request, lookup, total);
            }

            // Reset the updated date
            request.Transaction.UpdatedDate = DateTime.Now;

            // Save the transaction data
            Database.Update(request.Transaction);

            // Track change
            var change = new Change();
            change.TableName = "StockTransaction";
            change.Priority = ChangePriority.Normal;
            change.ChangeType = ChangeType.Update;
            change.Changes["STN_GUID"] = request.Transaction.Guid;
            change.Changes["STN_CON_GUID"] = request.Transaction.ContactGuid;
            change.Changes["STN_REFERENCE"] = request.Transaction.Reference;
            change.Changes["STN_STATUS"] = request.Transaction.Status;
            change.Changes["STN_DIRECTION"] = request.Transaction.Direction;
            change.Changes["STN_UPDATED_DATE"] = request.Transaction.UpdatedDate;
            // Only the date part is sent, so the time of day is dropped from this change.
            change.Changes["STN_DATE"] = request.Transaction.Date.Date;
            change.Changes["STN_WEIGHT"] = request.Transaction.Weight;
            change.Changes["STN_VALUE"] = request.Transaction.Value;
            change.Changes["STN_CURRENCY"] = request.Transaction.Currency;
            change.Changes["STN_NOTES"] = request.Transaction.Notes;
            change.Changes["STN_INTAKE_DATE"] = request.Transaction.IntakeDate;

            tracker.Track(change);

            // Published last, after every row has been written and tracked.
            aggregator.Publish(new StockTransactionUpdated(request.Transaction));

            return new UpdateStockTransactionResponse();
        }

        private void SaveTotal(UpdateStockTransactionRequest request, Dictionary<Guid, ContactProductData> lookup, StockTransactionTotalData total)
        {
            // Ties the total to its transaction first, so the row and the tracked STT_STN_GUID
            // agree.
            total.StockTransactionGuid = request.Transaction.Guid;

            // When the product is in the contact lookup, grade 1 takes the total's own unit value
            // and grades 2 and 3 take the contact's values, with a missing one becoming 0; e.g.
            // UnitValue 2.40 and a null Grade2Value give 2.40, 0 and the contact's grade 3 value.
            // Otherwise the existing grade prices are kept.
            if (lookup.TryGetValue(total.ProductGuid, out ContactProductData cp))
            {
                total.Grade1Price = total.UnitValue;
                total.Grade2Price = cp.Grade2Value ?? 0;
                total.Grade3Price = cp.Grade3Value ?? 0;
            }

            // Save change
            var saveChange = new Change();
            saveChange.TableName = "StockTransactionTotal";
            saveChange.Priority = ChangePriority.Normal;

            // An empty Guid means never saved: a new Guid is made before the insert so the tracked
            // change carries the key; otherwise the row is updated. Either way the same full
            // column set is tracked.
            if (total.Guid == Guid.Empty)
            {
                total.Guid = Guid.NewGuid();
                Database.Insert(total);

                saveChange.ChangeType = ChangeType.Insert;
            }
            else
            {
                Database.Update(total);

                saveChange.ChangeType = ChangeType.Update;
            }
            
            saveChange.Changes["STT_GUID"] = total.Guid;
            saveChange.Changes["STT_STN_GUID"] = total.StockTransactionGuid;
            saveChange.Changes["STT_PRD_GUID"] = total.ProductGuid;
            saveChange.Changes["STT_PRA_GUID"] = total.ProductAuditGuid;
            saveChange.Changes["STT_CODE"] = total.ProductCode;
            saveChange.Changes["STT_CRATE_QUANTITY"] = total.CrateQuantity;
            saveChange.Changes["STT_CRATE_SIZE"] = total.CrateSize;
            saveChange.Changes["STT_QUANTITY"] = total.Quantity;
            saveChange.Changes["STT_UNIT_VALUE"] = total.UnitValue;
            saveChange.Changes["STT_UNIT_WEIGHT"] = total.UnitWeight;
            saveChange.Changes["STT_GRADE_1_PRICE"] = total.Grade1Price;
            saveChange.Changes["STT_GRADE_1_QUANTITY"] = total.Grade1Quantity;
            saveChange.Changes["STT_GRADE_2_PRICE"] = total.Grade2Price;
            saveChange.Changes["STT_GRADE_2_QUANTITY"] = total.Grade2Quantity;
            saveChange.Changes["STT_GRADE_3_PRICE"] = total.Grade3Price;
            saveChange.Changes["STT_GRADE_3_QUANTITY"] = total.Grade3Quantity;
            saveChange.Changes["STT_GRADE_REJECT_QUANTITY"] = total.GradeRejectQuantity;
            saveChange.Changes["STT_GRADE_TOTAL_VALUE"] = total.GradeTotalValue;
            saveChange.Changes["STT_CPR_GUID"] = total.ContactProductGuid;

            tracker.Track(saveChange);
        }

        private void SaveDetail(UpdateStockTransactionRequest request, StockTransactionDetailData det)
        {
            // Follows the same insert-or-update rule as SaveTotal, but sets no grade prices.
            det.StockTransactionGuid = request.Transaction.Guid;

            // Save change
            var saveChange = new Change();
            saveChange.TableName = "StockTransactionDetail";
            saveChange.Priority = ChangePriority.Normal;
            if (det.Guid == Guid.Empty)
            {
                det.Guid = Guid.NewGuid();
                Database.Insert(det);

                saveChange.ChangeType = ChangeType.Insert;
            }
            else
            {
                Database.Update(det);

                saveChange.ChangeType = ChangeType.Update;
            }
            saveChange.Changes["STD_GUID"] = det.Guid;
            saveChange.Changes["STD_STN_GUID"] = det.StockTransactionGuid;
            saveChange.Changes["STD_PRD_GUID"] = det.ProductGuid;
            saveChange.Changes["STD_PRA_GUID"] = det.ProductAuditGuid;
            // Null pallet and code go into the change as empty strings; every other field goes in
            // as it is.
            saveChange.Changes["STD_PALLET"] = det.Pallet ?? "";
            saveChange.Changes["STD_CODE"] = det.ProductCode ?? "";
            saveChange.Changes["STD_CRATE_QUANTITY"] = det.CrateQuantity;
            saveChange.Changes["STD_CRATE_SIZE"] = det.CrateSize;
            saveChange.Changes["STD_QUANTITY"] = det.Quantity;
            saveChange.Changes["STD_UNIT_WEIGHT"] = det.UnitWeight;
            saveChange.Changes["STD_UNIT_VALUE"] = det.UnitValue;

            tracker.Track(saveChange);
        }
    }
}
