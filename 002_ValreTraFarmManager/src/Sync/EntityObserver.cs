/*
 * Lets callers watch entity types rather than tables. Each Type is turned into its table name
 * through the database mapping, and the subscription is handed to IChangeObserver, whose Guid is
 * returned for a later Unsubscribe. The three overloads cover several types, one type, and one row
 * of a type.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Sync
{
    public class EntityObserver : IEntityObserver
    {
        #region Fields
        readonly IDatabase database;
        readonly IChangeObserver observer;
        #endregion

        #region Constructor
        public EntityObserver(IDatabase database, IChangeObserver observer)
        {
            if (database == null)
                throw new ArgumentNullException(nameof(database));
            if (observer == null)
                throw new ArgumentNullException(nameof(observer));

            this.database = database;
            this.observer = observer;
        }
        #endregion

        #region Methods
        string GetTableName(Type t)
        {
            return database.GetMapping(t).TableName;
        }
        public Guid Subscribe(Action callback, params Type[] typesToObserve)
        {
            // An empty array is rejected with ArgumentNullException, just as a null one is.
            if (typesToObserve == null || typesToObserve.Length == 0)
                throw new ArgumentNullException(nameof(typesToObserve));
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            return observer.Subscribe(callback, typesToObserve.Select(t => this.GetTableName(t)).ToArray());
        }

        public Guid Subscribe(Type typeToObserve, Action callback)
        {
            if (typeToObserve == null)
                throw new ArgumentNullException(nameof(typeToObserve));
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            return observer.Subscribe(GetTableName(typeToObserve), callback);
        }

        public Guid Subscribe(Type typeToObserve, object id, Action callback)
        {
            if (typeToObserve == null)
                throw new ArgumentNullException(nameof(typeToObserve));
            if (id == null)
                throw new ArgumentNullException(nameof(id));
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            // The id is passed as upper-cased ToString() text; for example, a Guid, whose ToString
            // gives lowercase hex, is passed in upper case.
            return observer.Subscribe(GetTableName(typeToObserve), id.ToString().ToUpper(), callback);
        }

        /// <summary>
        /// Passes the Guid returned by a Subscribe call straight to the observer.
        /// </summary>
        public void Unsubscribe(Guid subscriptionid)
        {
            observer.Unsubscribe(subscriptionid);
        }
        #endregion
    }
}
