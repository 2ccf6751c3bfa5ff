/*
 * An invoice message naming a customer by Guid, with decimal totals and the Guids of the
 * transactions it covers.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Common.Messages
{
    public class SubmitInvoiceRequest
    {
        public Guid Customer { get; set; }

        public decimal TotalKg { get; set; }

        public decimal TotalValue { get; set; }

        public List<Guid> Transactions { get; set; }
    }
}
