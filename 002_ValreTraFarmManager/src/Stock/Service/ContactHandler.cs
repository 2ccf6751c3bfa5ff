/*
 * Base for contact request handlers. It saves a contact's product rows and records a sync change
 * for each one through the change tracker it holds for subclasses. For each row, SaveProducts
 * inserts or updates depending on whether the row already has a Guid.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Stock.Service
{
    public abstract class ContactHandler<TRequest, TResponse> : DatabaseRequestHandler<TRequest, TResponse> where TRequest : Request where TResponse : Response
    {
        protected readonly IChangeTracker tracker;

        protected ContactHandler(IDatabase database, IChangeTracker tracker) : base(database)
        {
            this.tracker = tracker;
        }

        /// <summary>
        /// Call this after the contact itself has a Guid, because each row takes contact.Guid as
        /// its contact key. An empty Products list saves nothing.
        /// </summary>
        protected void SaveProducts(ContactData contact)
        {
            foreach (var cp in contact.Products)
            {
                cp.ContactGuid = contact.Guid;

                // An empty Guid marks a row that was never stored. It gets a new Guid before the
                // insert, so the tracked Insert change carries the same key as the database row.
                if (cp.Guid == Guid.Empty)
                {
                    cp.Guid = Guid.NewGuid();
                    Database.Insert(cp);

                    var change = new Change();
                    change.TableName = "ContactProduct";
                    change.ChangeType = ChangeType.Insert;
                    change.Priority = ChangePriority.Normal;
                    change.Changes.Add("CPR_GUID", cp.Guid);
                    change.Changes.Add("CPR_CON_GUID", cp.ContactGuid);
                    change.Changes.Add("CPR_PRD_GUID", cp.ProductGuid);
                    change.Changes.Add("CPR_CODE", cp.Reference);
                    change.Changes.Add("CPR_PRICE", cp.Value);
                    change.Changes.Add("CPR_ACTIVE", cp.Active);
                    change.Changes.Add("CPR_GRADE2_PRICE", cp.Grade2Value);
                    change.Changes.Add("CPR_GRADE3_PRICE", cp.Grade3Value);
                    tracker.Track(change);
                }
                else
                {
                    Database.Update(cp);
                    // Updates send the same columns as inserts except CPR_PRD_GUID, so a row's
                    // product is not sent again once the row is stored.
                    var change = new Change();
                    change.TableName = "ContactProduct";
                    change.ChangeType = ChangeType.Update;
                    change.Priority = ChangePriority.Normal;
                    change.Changes.Add("CPR_GUID", cp.Guid);
                    change.Changes.Add("CPR_CON_GUID", cp.ContactGuid);
                    change.Changes.Add("CPR_CODE", cp.Reference);
                    change.Changes.Add("CPR_PRICE", cp.Value);
                    change.Changes.Add("CPR_ACTIVE", cp.Active);
                    change.Changes.Add("CPR_GRADE2_PRICE", cp.Grade2Value);
                    change.Changes.Add("CPR_GRADE3_PRICE", cp.Grade3Value);
                    tracker.Track(change);
                }
            }
        }
    }
}
