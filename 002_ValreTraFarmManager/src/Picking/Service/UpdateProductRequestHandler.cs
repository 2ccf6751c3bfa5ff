/*
 * Saves an edited product, tracks its update and keeps the product's audit history in step. An
 * open audit started today is overwritten with the new values. Otherwise any open audit is closed
 * and a new one is inserted. The change helpers and BuildAudit come from the base handler.
 * Product, audit, contact and contact-product cache entries are cleared at the end.
 */
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;
using System;
using System.Linq;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdateProductRequestHandler : ProductRequestHandlerBase<UpdateProductRequest, UpdateProductResponse>
    {
        private readonly IChangeTracker changeTracker;
        private readonly ICache cache;

        public UpdateProductRequestHandler(IDatabase database, IChangeTracker changeTracker, ICache cache) : base(database)
        {
            this.ReadOnly = false;
            this.changeTracker = changeTracker;
            this.cache = cache;
        }

        public override UpdateProductResponse Handle(UpdateProductRequest request)
        {
            ProductData product = request.Product;

            if (product == null)
            {
                return new UpdateProductResponse();
            }

            // The product row is saved and its change tracked before the audit is handled.
            Database.Update(product);

            var cType = BuildUpdateChange(product);
            this.changeTracker.Track(cType);

            // Check if PRODUCT audit already exists
            var audit = Database
                    .Query<ProductAuditData>("SELECT * FROM ProductAudit WHERE PRA_PRD_GUID = ? AND PRA_END_DATE is NULL", product.Guid)
                    .FirstOrDefault();
            
            // UPDATE! audit values if it was created today
            if (audit != null && audit.StartDate.Date == DateTime.Now.Date)
            {
                // An audit started today is edited rather than closed, so several edits on the
                // same day leave that one audit with the last values.
                audit.PickingBonusValue = product.PickingBonusValue;
                audit.PickingValue = product.PickingValue;
                audit.Weight = product.Weight;
                audit.Price = product.Price;
                audit.HasCrate = product.HasCrate;
                audit.CrateQuantity = product.CrateQuantity;
                audit.PriceCurrency = product.PriceCurrency;

                Database.Update(audit);

                var cTypeAudit = BuildUpdateAuditChange(audit);
                this.changeTracker.Track(cTypeAudit);
            }
            else
            {
                // Now CLOSE the open audit (Ended set to yesterday)
                if (audit != null)
                {
                    // Example: an open audit started three days ago and replaced today gets
                    // yesterday as its end date. The close change sends only the key and the end
                    // date.
                    audit.EndDate = DateTime.Now.Date.AddDays(-1);
                    Database.Update(audit);

                    var cTypeAudit = new Change();
                    cTypeAudit.TableName = "ProductAudit";
                    cTypeAudit.ChangeType = ChangeType.Update;
                    cTypeAudit.Changes["PRA_GUID"] = audit.Guid;
                    cTypeAudit.Changes["PRA_END_DATE"] = audit.EndDate;
                    this.changeTracker.Track(cTypeAudit);
                }

                // Create New
                audit = BuildAudit(product);

                Database.Insert(audit);
                var insert = BuildInsertAuditChange(audit);
                this.changeTracker.Track(insert);
            }

            // Caches are cleared only after a product has been saved, since a null product returns
            // earlier.
            cache.Remove("Product");
            cache.Remove("ProductAudit");
            cache.Remove("Contact");
            cache.Remove("ContactProduct");

            return new UpdateProductResponse();
        }
    }
}
