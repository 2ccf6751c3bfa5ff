/*
 * Result of an invoice submission. Errored marks a missing or unready transaction.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Stock.Service
{
    public class SubmitInvoicesResponse : Response
    {
        public bool Errored { get; set; }
    }
}
