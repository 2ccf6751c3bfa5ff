/*
 * Recovers from schema mismatches: when an Insert or Update fails with SyncSchemaException and the
 * local schema knows the table, fields that are not among its columns are removed and Retry is
 * returned. Every other case gives Throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValreTra.FarmManager.Sync.Storage
{
    public class ChangeTransactionFailResolver : IChangeApplierFailResolver
    {
        private readonly ISyncSchemaProvider schemaProvider;

        public ChangeTransactionFailResolver(ISyncSchemaProvider schemaProvider)
        {
            if (schemaProvider == null) throw new ArgumentNullException(nameof(schemaProvider));

            this.schemaProvider = schemaProvider;
        }

        public ResolutionResult Resolve(Exception ex, Guid subscriptionGuid, Guid farmGuid, Transaction t)
        {
            // The is test also matches SyncTableSchemaException and
            // SyncTableColumnSchemaException.
            if (!(ex is SyncSchemaException))
                return ResolutionResult.Throw;

            if (t.txnType != TransactionType.Insert && t.txnType != TransactionType.Update)
                return ResolutionResult.Throw;

            var table = this.schemaProvider.GetTable(t.table);
            if (table == null)
                return ResolutionResult.Throw;

            if (ModifyTransaction(table, t))
                return ResolutionResult.Retry;

            return ResolutionResult.Throw;
        }

        /// <summary>
        /// Walks the names from the end and records unknown ones in descending order, so each
        /// RemoveAt leaves the remaining indices valid. For example, fn [ID, A, X, B] with X
        /// unknown records 2 and drops X and its value. If the first name is unknown it returns
        /// false and removes nothing; otherwise it returns true, even when no field was removed.
        /// Names compare ignoring case.
        /// </summary>
        public static bool ModifyTransaction(SyncTable table, Transaction transaction)
        {
            var localToBeRemoved = new List<int>();

            for (int i = transaction.fn.Count - 1; i >= 0; i--)
            {
                var c = table.Columns.FirstOrDefault(col => string.Compare(col.Name, transaction.fn[i], StringComparison.OrdinalIgnoreCase) == 0);
                if (c == null)
                {
                    if (i == 0) return false;
                    else localToBeRemoved.Add(i);
                }
            }

            foreach (var removeIndex in localToBeRemoved)
            {
                transaction.fn.RemoveAt(removeIndex);
                transaction.fv.RemoveAt(removeIndex);
            }

            return true;
        }
    }
}
