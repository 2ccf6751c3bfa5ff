/*
 * Throws on the first rule a transaction breaks and returns normally when all of them hold.
 */
using System;
using System.Linq;

namespace ValreTra.FarmManager.Sync
{
    public static class TransactionValidator
    {
        public static void Validate(Transaction transaction)
        {
            if (transaction == null) throw new ArgumentNullException(nameof(transaction));

            // Priorities 1, 2 and 3 pass; 0 or 4 is rejected.
            if (transaction.priority < 1 || transaction.priority > 3)
                throw new ArgumentOutOfRangeException("transaction.priority", "Transaction Priority should be in range 1-3");

            if (string.IsNullOrEmpty(transaction.table))
                throw new ArgumentException("Transaction Table must be specified.");

            if (transaction.fn == null || transaction.fn.Count == 0)
                throw new ArgumentException("Transaction Field Names must be specified.");

            if (transaction.fv == null || transaction.fv.Count == 0)
                throw new ArgumentException("Transaction Field Values must be specified.");

            // Names and values pair up by index, so the two counts must match.
            if (transaction.fn.Count != transaction.fv.Count)
                throw new ArgumentException("The number of Names and Values in the transaction do not match");

            // Contains uses ordinal string equality, so a mixed-case "Insert" is rejected.
            if (!TransactionType.Types.Contains(transaction.txnType))
                throw new ArgumentException($"Invalid Transaction Type, valid types are {string.Join(",", TransactionType.Types)}");

            // For example, a Delete with fn [ID] passes and one with [ID, NAME] fails, while an
            // Update with fn [ID] fails because it needs at least two fields.
            if (transaction.txnType == TransactionType.Delete && transaction.fn.Count > 1)
                throw new ArgumentException("Delete transactions can only specify one field.");

            if (transaction.txnType == TransactionType.Update && transaction.fn.Count < 2)
                throw new ArgumentException($"{transaction.txnType} transactions must have at least 2 fields specified");
        }
    }
}
