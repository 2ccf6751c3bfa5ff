/*
 * Carries one invoice to submit and is marked for upward sync. A null Invoice makes the handler
 * return an empty response.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public class SubmitInvoicesRequest : Request
    {
        public Invoice Invoice { get; set; }

        public override SyncDirection? SyncDirection => global::ValreTra.FarmManager.Sync.SyncDirection.Up;
    }
}
