/*
 * Builds Change entries for Product and its ProductAudit history at normal priority. The builders
 * return each change for the caller to track; they do not track it themselves. Each table has one
 * column-filling helper shared by its insert and update builders. Insert changes carry the key,
 * the fixed columns and all variable columns, while update changes carry only the key plus the
 * variable columns. BuildAudit copies a product's pricing and crate fields into a new audit row
 * dated today.
 */
using System;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Service
{
    public abstract class ProductRequestHandlerBase<TRequest, TResponse> : DatabaseRequestHandler<TRequest, TResponse>
                where TRequest:Request
                where TResponse:Response
    {
        protected ProductRequestHandlerBase(IDatabase database) : base(database)
        {

        }

        protected Change BuildInsertChange(ProductData prod)
        {
            var change = new Change();
            change.ChangeType = ChangeType.Insert;
            change.Priority = ChangePriority.Normal;
            change.TableName = "Product";
            // Indexer assignment means a later write to the same key replaces the earlier value
            // rather than failing.
            change.Changes["PRD_GUID"] = prod.Guid;
            change.Changes["PRD_FRM_GUID"] = prod.FarmGuid;
            // Farm and Active are set only on insert. BuildUpdateChange leaves them out, so an
            // update built here never changes a product's farm or active flag.
            change.Changes["PRD_ACTIVE"] = prod.Active;

            AddVariableColumns(prod, change);

            return change;            
        }

        protected Change BuildInsertAuditChange(ProductAuditData audit)
        {
            var change = new Change();
            change.ChangeType = ChangeType.Insert;
            change.Priority = ChangePriority.Normal;
            change.TableName = "ProductAudit";
            change.Changes["PRA_GUID"] = audit.Guid;
            change.Changes["PRA_PRD_GUID"] = audit.ProductGuid;
            // StartDate is sent only on insert; the update builder sends just the key and the
            // variable columns.
            change.Changes["PRA_START_DATE"] = audit.StartDate;

            AddVariableColumns(audit, change);
            return change;
        }

        protected Change BuildUpdateChange(ProductData prod)
        {
            var change = new Change();
            change.ChangeType = ChangeType.Update;
            change.Priority = ChangePriority.Normal;
            change.TableName = "Product";
            // Only the key is fixed here; everything else comes from the shared helper.
            change.Changes["PRD_GUID"] = prod.Guid;
            AddVariableColumns(prod, change);
            return change;
        }

        protected Change BuildUpdateAuditChange(ProductAuditData audit)
        {
            var change = new Change();
            change.ChangeType = ChangeType.Update;
            change.Priority = ChangePriority.Normal;
            change.TableName = "ProductAudit";
            change.Changes["PRA_GUID"] = audit.Guid;
            AddVariableColumns(audit, change);
            return change;
        }
        /// <summary>
        /// Gives the audit a fresh Guid and today's local date at midnight, so two audits built on
        /// the same day share a StartDate. Only the seven fields covered by the audit columns are
        /// copied from the product.
        /// </summary>
        protected ProductAuditData BuildAudit(ProductData prod)
        {
            return new ProductAuditData()
            {
                Guid = Guid.NewGuid(),
                ProductGuid = prod.Guid,
                StartDate = DateTime.Now.Date,
                Weight = prod.Weight,
                PickingValue = prod.PickingValue,
                PickingBonusValue = prod.PickingBonusValue,
                Price = prod.Price,
                PriceCurrency = prod.PriceCurrency,
                HasCrate = prod.HasCrate,
                CrateQuantity = prod.CrateQuantity
            };
        }

        /// <summary>
        /// Writes the seven audit columns that mirror the fields BuildAudit copies.
        /// </summary>
        private static void AddVariableColumns(ProductAuditData audit, Change auditChange)
        {
            auditChange.Changes["PRA_WEIGHT"] = audit.Weight;
            auditChange.Changes["PRA_PICKING_VALUE"] = audit.PickingValue;
            auditChange.Changes["PRA_PICKING_BONUS_VALUE"] = audit.PickingBonusValue;
            auditChange.Changes["PRA_PRICE"] = audit.Price;
            auditChange.Changes["PRA_HAS_CRATE"] = audit.HasCrate;
            auditChange.Changes["PRA_CRATE_QUANTITY"] = audit.CrateQuantity;
            auditChange.Changes["PRA_PRICE_CURRENCY"] = audit.PriceCurrency;
        }

        /// <summary>
        /// Covers every product column that can change after creation. A field added to ProductData
        /// must be added here to reach both insert and update changes.
        /// </summary>
        private static void AddVariableColumns(ProductData prod, Change productChange)
        {
            productChange.Changes["PRD_NAME"] = prod.Name;
            productChange.Changes["PRD_WEIGHT"] = prod.Weight;
            productChange.Changes["PRD_PICKING_VALUE"] = prod.PickingValue;
            productChange.Changes["PRD_PICKING_BONUS_VALUE"] = prod.PickingBonusValue;
            productChange.Changes["PRD_PRICE"] = prod.Price;
            productChange.Changes["PRD_ORDER"] = prod.Order;
            productChange.Changes["PRD_CODE"] = prod.Code;
            productChange.Changes["PRD_HAS_CRATE"] = prod.HasCrate;
            productChange.Changes["PRD_CRATE_QUANTITY"] = prod.CrateQuantity;
            productChange.Changes["PRD_IS_PICKED"] = prod.IsPicked;
            productChange.Changes["PRD_IS_PURCHASED"] = prod.IsPurchased;
            productChange.Changes["PRD_IS_SOLD"] = prod.IsSold;
            productChange.Changes["PRD_CATEGORY"] = prod.Category;
            productChange.Changes["PRD_PRICE_CURRENCY"] =  prod.PriceCurrency;
            productChange.Changes["PRD_SUB_CATEGORY"] = prod.SubCategory;
            productChange.Changes["PRD_TYPE"] = prod.Type;
            productChange.Changes["PRD_SYSTEM_CODE"] = prod.SystemCode;
            productChange.Changes["PRD_MACHINE_ENABLED"] = prod.MachineEnabled;
            productChange.Changes["PRD_WATER_WEIGHT"] = prod.WaterWeight;
        }
    }
}
