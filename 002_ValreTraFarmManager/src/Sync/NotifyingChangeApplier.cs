/*
 * Wraps another IChangeApplier: it applies the transaction through it, then tells IChangeNotifier
 * which table and row changed.
 */
using System;
using ValreTra.FarmManager.Sync.Storage;

namespace ValreTra.FarmManager.Sync
{
    public class NotifyingChangeApplier : IChangeApplier
    {
        #region Constructor 
        public NotifyingChangeApplier(IChangeApplier applier, IChangeNotifier notifier)
        {
            if (applier == null)
                throw new ArgumentNullException(nameof(applier));
            if (notifier == null)
                throw new ArgumentNullException(nameof(notifier));

            this.applier = applier;
            this.notifier = notifier;
        }
        #endregion

        #region Fields
        readonly IChangeApplier applier;
        readonly IChangeNotifier notifier;
        #endregion

        #region Methods
        public void Apply(Guid subscriptionid, Guid farmGuid, Transaction transaction)
        {
            // Notify runs only after Apply returns; if Apply throws, nothing is notified for that
            // transaction.
            this.applier.Apply(subscriptionid, farmGuid, transaction);

            var table = transaction.table;
            // The first field value is passed as the row id, so fn[0] is the key field; a Delete
            // carries only that field.
            var id = transaction.fv[0];
            this.notifier.Notify(table, id);
        }
        #endregion
    }
}
