/*
 * Submits one invoice. It loads each stock transaction the invoice's details refer to. Only if all
 * of them exist and are Complete or Verified does it mark them Invoiced, track a StockTransaction
 * change for each, and queue a SubmitInvoiceRequest message with the customer, totals and
 * transaction keys.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Common.Messages;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Integration.Service;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class SubmitInvoicesRequestHandler : DatabaseRequestHandler<SubmitInvoicesRequest, SubmitInvoicesResponse>
    {
        private readonly IChangeTracker tracker;

        public SubmitInvoicesRequestHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            this.tracker = tracker;
            ReadOnly = false;
        }

        public override SubmitInvoicesResponse Handle(SubmitInvoicesRequest request)
        {
            // With no invoice there is nothing to do, and the response is not marked as errored.
            if (request.Invoice == null)
            {
                return new SubmitInvoicesResponse();
            }

            var errored = false;

            var sim = new SubmitInvoiceRequest();
            sim.Customer = request.Invoice.Contact.Guid;
            sim.TotalKg = request.Invoice.Weight;
            sim.TotalValue = request.Invoice.Value;
            sim.Transactions = new List<Guid>();

            var stns = new List<StockTransactionData>();
            var lookup = new Dictionary<Guid, StockTransactionData>();
            // Details that share a transaction load it only once. stns keeps the transactions in
            // first-seen order.
            foreach (var detail in request.Invoice.Details)
            {
                if (!lookup.ContainsKey(detail.TransactionGuid))
                {
                    var stn = Database.Get<StockTransactionData>(detail.TransactionGuid);
                    // A single missing or unready transaction stops the check and returns Errored
                    // before any update, so a rejected invoice changes no transaction.
                    if (stn == null || stn.Status != StockTransactionStatus.Complete && stn.Status != StockTransactionStatus.Verified)
                    {
                        errored = true;
                        break;
                    }

                    stns.Add(stn);
                    lookup[detail.TransactionGuid] = stn;
                }
            }

            if (errored)
            {
                return new SubmitInvoicesResponse
                {
                    Errored = true
                };
            }

            // Each transaction's key is added to the message as it is updated, so the message
            // lists exactly the transactions that were invoiced.
            foreach (var st in stns)
            {
                st.Status = StockTransactionStatus.Invoiced;
                Database.Update(st);
                var change = new Change();
                change.TableName = "StockTransaction";
                change.ChangeType = ChangeType.Update;
                change.Priority = ChangePriority.Normal;
                change.Changes.Add("STN_GUID", st.Guid);
                change.Changes.Add("STN_STATUS", st.Status);
                tracker.Track(change);
                sim.Transactions.Add(st.Guid);
            }

            // The message is queued only after every status update and is stamped with the local
            // time.
            Execute<AddMessageRequest, AddMessageResponse>(new AddMessageRequest(sim, "NORTHWAY", DateTime.Now));

            return new SubmitInvoicesResponse();
        }
    }
}
