/*
 * A message naming a stock transaction to add, by its Guid alone.
 */
using System;

namespace ValreTra.FarmManager.Common.Messages
{
    public class AddStockTransactionRequest
    {
        public Guid Guid { get; set; }
    }
}
