/*
 * Lets callers subscribe to changes on tables or single rows, and delivers the notifications in
 * batches. Reset runs before a sync pull, Notify runs for each table or row before changes are
 * applied, and Publish runs once they are applied. Notify only sets a Matched flag, so many
 * changes lead to one callback per subscription. Publish collects and clears the flagged
 * subscriptions under the lock, drops those whose subscriber is gone, and invokes the rest outside
 * the lock. Subscribers are held weakly, and each callback runs on the SynchronizationContext that
 * was current when the subscriber subscribed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using ValreTra.FarmManager.Infrastructure;

namespace ValreTra.FarmManager.Sync
{
    public class ChangeNotifier : IChangeObserver, IChangeNotifier
    {
        /// <summary>
        /// Keyed by the Guid returned to the subscriber; every access locks this dictionary.
        /// </summary>
        private readonly Dictionary<Guid, Subscription> subscriptions = new Dictionary<Guid, Subscription>();

        public Guid Subscribe(string tableName, Action callback)
        {
            // A single table uses the table-set subscription, which ignores row ids.
            return Subscribe(callback, tableName);
        }

        public void Unsubscribe(Guid subscription)
        {
            lock (subscriptions)
            {
                // An unknown id is ignored, because Remove just returns false.
                subscriptions.Remove(subscription);
            }
        }

        private Guid AddSubscription(Subscription subscription)
        {
            Guid id;
            lock (subscriptions)
            {
                id = Guid.NewGuid();
                subscriptions.Add(id, subscription);
            }
            return id;
        }

        public Guid Subscribe(Action callback, params string[] tableNames)
        {
            return AddSubscription(new TablesSubscription(callback, tableNames));
        }

        public Guid Subscribe(string tableName, string rowid, Action callback)
        {
            return AddSubscription(new TableRowSubscription(tableName, rowid, callback));
        }

        /// <summary>
        /// Call Notify before applying any changes.
        /// This deduplicates any changes.
        /// </summary>
        public void Notify(string tableName, string rowid)
        {
            lock (subscriptions)
            {
                foreach (var sub in subscriptions)
                {
                    // Only this method and Notify set the flag; it stays set until Publish or
                    // Reset.
                    if (!sub.Value.Matched && sub.Value.Matches(tableName, rowid))
                        sub.Value.Matched = true;
                }
            }
        }

        /// <summary>
        /// Indicates that there have been no modifications.
        /// Use before a synchronization pull.
        /// </summary>
        public void Reset()
        {
            lock (subscriptions)
            {
                foreach (var sub in subscriptions)
                {
                        sub.Value.Matched = false;
                }
            }
        }

        /// <summary>
        /// Call before modifying any rows on the specified table.
        /// This will have no impact if subscriptions already have been notified of changes.
        /// </summary>
        public void Notify(string tableName)
        {
            // A null row id matches every row subscription on the table, because an empty id on
            // either side acts as a wildcard.
            Notify(tableName, null);
        }

        private List<Subscription> GetChangedSubscriptions()
        {
            var results = new List<Subscription>();
            lock (subscriptions)
            {
                // Dead entries are removed after the loop, because removing from a dictionary
                // while enumerating it would throw.
                var gone = new List<Guid>();
                foreach (var sub in subscriptions)
                {
                    if (!sub.Value.IsAlive())
                        gone.Add(sub.Key);

                    // A dead but flagged subscription is still returned; InternalNotify then skips
                    // it.
                    if (sub.Value.Matched)
                    {
                        sub.Value.Matched = false;
                        results.Add(sub.Value);
                    }
                }

                foreach (Guid guid in gone)
                {
                    subscriptions.Remove(guid);
                }
            }
            return results;
        }

        /// <summary>
        /// Call to actually publish the notifications, after all changes have been applied.
        /// </summary>
        public void Publish()
        {
            // Callbacks run outside the lock on a separate list, so a callback may subscribe or
            // unsubscribe.
            foreach (Subscription sub in GetChangedSubscriptions())
            {
                sub.Notify();
            }
        }

        /// <summary>
        /// Abstract base class for subscriptions
        /// </summary>
        abstract class Subscription
        {
            /// <summary>
            /// A subscription doesn't keep its subscriber alive, so the subscriber must be
            /// referenced elsewhere for callbacks to keep arriving.
            /// </summary>
            private readonly WeakReference target;
            private readonly MethodInfo method;
            private readonly SynchronizationContext context;
            public abstract bool Matches(string tableName, string rowid);

            protected Subscription(Action callback)
            {
                // Captured on the subscribing thread, such as a UI thread, so callbacks are posted
                // back to it.
                context = SynchronizationContext.Current;
                target = new WeakReference(callback.Target);
                method = callback.Method;

            }

            public bool Matched { get; set; }

            public bool IsAlive()
            {
                return target.IsAlive;
            }

            public void Notify()
            {
                if (context != null)
                {
                    // Post queues the call, so the callback may run after Publish returns.
                    context.Post(s => InternalNotify(), null);
                }
                else
                {
                    InternalNotify();
                }
            }

            private void InternalNotify()
            {
                // Reading the target once into a local keeps it alive for the call.
                object subscriber = target.Target;
                // make sure the target is still alive

                if (subscriber == null) return;

                try
                {
                    // Exceptions arrive wrapped in TargetInvocationException and are logged, not
                    // rethrown, so in a synchronous publish one failing callback doesn't stop the
                    // others.
                    method.Invoke(subscriber, null);
                }catch(Exception e){
                    LogManager.Log<ChangeNotifier>(e);
                }
            }
        }

        class TableRowSubscription : Subscription
        {
            public TableRowSubscription(string tableName, string rowid, Action callback)
                : base(callback)
            {
                Rowid = rowid;
                TableName = tableName;
            }

            string TableName { get; set; }
            string Rowid { get; set; }

            public override bool Matches(string tableName, string rowid)
            {
                // Example: a subscription on ("Orders", "42") matches ("orders", "42") and
                // ("ORDERS", null) but not ("Orders", "7"). Table names ignore case; row ids
                // don't.
                return (String.Compare(tableName, TableName, StringComparison.OrdinalIgnoreCase) == 0)
                    && ((rowid == Rowid) || string.IsNullOrEmpty(Rowid) || string.IsNullOrEmpty(rowid));
            }
        }

        class TablesSubscription : Subscription
        {
            private readonly HashSet<string> tablenames;

            public TablesSubscription(Action callback, params string[] tablenames)
                : base(callback)
            {
                // Table names compare without regard to case.
                this.tablenames = new HashSet<string>(tablenames, StringComparer.OrdinalIgnoreCase);
            }

            public override bool Matches(string tableName, string rowid)
            {
                return tablenames.Contains(tableName);
            }
        }
    }
}
