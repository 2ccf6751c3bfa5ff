/*
 * Marks a stock transaction verified and stamps the verification time. It then saves the
 * transaction and tracks a change carrying only its Guid, its status and that time.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class VerifyStockTransactionRequestHandler : DatabaseRequestHandler<VerifyStockTransactionRequest, VerifyStockTransactionResponse>
    {
        private IChangeTracker tracker;

        public VerifyStockTransactionRequestHandler(IDatabase database,
                                                    IChangeTracker tracker)
            : base(database)
        {
            this.tracker = tracker;

            ReadOnly = false;
        }

        public override VerifyStockTransactionResponse Handle(VerifyStockTransactionRequest request)
        {
            // Set the values
            request.Transaction.VerifiedDate = System.DateTime.Now;
            // Status and date are set on the passed-in transaction before saving, so the caller's
            // object also shows the verification.
            request.Transaction.Status = StockTransactionStatus.Verified;

            // Save the transaction
            Database.Update(request.Transaction);

            // Track the change
            var change = new Change();
            change.TableName = "StockTransaction";
            change.ChangeType = ChangeType.Update;
            change.Priority = ChangePriority.Normal;

            change.Changes.Add("STN_GUID", request.Transaction.Guid);
            change.Changes.Add("STN_STATUS", request.Transaction.Status);
            // VerifiedDate is sent under the STN_AUTHORISED_DATE key. Only these three columns go
            // in the change, so no other field is synced by it.
            change.Changes.Add("STN_AUTHORISED_DATE", request.Transaction.VerifiedDate);

            tracker.Track(change);

            return new VerifyStockTransactionResponse();
        }
    }
}
