/*
 * Saves a picked quantity for a house, picker and product on a date, and queues a matching change
 * for the PickingRecord table through the change tracker. It either inserts a new picking record
 * or changes the quantity of an existing one. Handle chooses the path from the device product's
 * Guid. After an insert, that Guid is set to the new record, so repeating the request for the same
 * entry updates it instead of inserting again. Inserts also mark the product, picker and house as
 * picked.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickedProductQuantityRequestHandler : DatabaseRequestHandler<UpdatePickedProductQuantityRequest, UpdatePickedProductQuantityResponse>
    {
        private readonly IChangeTracker tracker;
        private readonly IUserService userService;
        private readonly IDeviceInfo device;

        public UpdatePickedProductQuantityRequestHandler(IDatabase db, IChangeTracker tracker, IUserService userService, IDeviceInfo device)
            : base(db)
        {
            this.tracker = tracker;
            this.userService = userService;
            this.device = device;
        }
        
        public override UpdatePickedProductQuantityResponse Handle(UpdatePickedProductQuantityRequest request)
        {
            if (request.DeviceProduct.Guid != Guid.Empty)
            {
                Update(request);
            }
            else
            {
                Insert(request);
            }

            return new UpdatePickedProductQuantityResponse();
        }

        private void Insert(UpdatePickedProductQuantityRequest request)
        {
            // Takes the product's audit that sorts first by start date and then end date, both
            // descending. The record is tied to that audit whether or not it is still open.
            Guid productAuditGuid = Database.ExecuteScalar<Guid>("SELECT PRA_GUID FROM ProductAudit WHERE PRA_PRD_GUID = ? ORDER BY PRA_START_DATE DESC, PRA_END_DATE DESC LIMIT 1", 
                request.Product.Product.Guid);

            var record = new PickedQuantity();
            record.Guid = Guid.NewGuid();
            // The device comes from the request's device product, not from this device's identity.
            record.DeviceGuid = request.DeviceProduct.DeviceGuid;
            
            record.CreatedTime = DateTime.Now;
            record.UpdatedTime = DateTime.Now;

            record.FarmGuid = userService.User.FarmGuid;
            
            record.ProductGuid = request.Product.Product.Guid;
            record.Date = request.Date.Date;
            record.HouseGuid = request.House.House.Guid;
            record.PickerGuid = request.Picker.Picker.Guid;
            // A missing quantity is saved as 0.
            record.Quantity = request.DeviceProduct.Quantity.GetValueOrDefault();

            record.ProductAuditGuid = productAuditGuid;

            Database.Insert(record);

            // Set the created record guid
            request.DeviceProduct.Guid = record.Guid;
            
            // Set IsPicked value as true to Product, Picker and House view models
            request.Product.IsPicked = true;
            request.Picker.IsPicked = true;
            request.House.IsPicked = true;

            // The insert change carries every field set on the record above, under the
            // PickingRecord column names.
            var change = new Change();
            change.TableName = "PickingRecord";
            change.Priority = ChangePriority.Normal;
            change.ChangeType = ChangeType.Insert;
            change.Changes.Add("PRE_GUID", record.Guid);
            change.Changes.Add("PRE_HSE_GUID", record.HouseGuid);
            change.Changes.Add("PRE_FRM_GUID", record.FarmGuid);
            change.Changes.Add("PRE_DEV_GUID", record.DeviceGuid);
            change.Changes.Add("PRE_PKR_GUID", record.PickerGuid);
            change.Changes.Add("PRE_DATE", record.Date);
            change.Changes.Add("PRE_PRD_GUID", record.ProductGuid);
            change.Changes.Add("PRE_QUANTITY", record.Quantity);
            change.Changes.Add("PRE_CREATED_TIME", record.CreatedTime);
            change.Changes.Add("PRE_UPDATED_TIME", record.UpdatedTime);
            change.Changes.Add("PRE_PRA_GUID", record.ProductAuditGuid);
            tracker.Track(change);
        }

        private void Update(UpdatePickedProductQuantityRequest request)
        {
            // Loads the stored record by the Guid written back during an earlier insert. The new
            // quantity overwrites the old one, with null saved as 0.
            PickedQuantity qty = Database.Get<PickedQuantity>(request.DeviceProduct.Guid);
            qty.Quantity = request.DeviceProduct.Quantity.GetValueOrDefault();

            // UpdatedTime is refreshed only when the record's DeviceGuid equals this device's
            // identity. For other records, the change sends the stored UpdatedTime unchanged.
            if(qty.DeviceGuid == device.UniqueIdentity)
            {
                qty.UpdatedTime = DateTime.Now;
            }

            var change = new Change();
            change.TableName = "PickingRecord";
            change.Priority = ChangePriority.Normal;
            change.ChangeType = ChangeType.Update;
            change.Changes.Add("PRE_GUID", qty.Guid);
            change.Changes.Add("PRE_QUANTITY", qty.Quantity);
            change.Changes.Add("PRE_UPDATED_TIME", qty.UpdatedTime);

            // A record saved without an audit is linked to the product's open audit (one with no
            // end date) if one exists. Only then is PRE_PRA_GUID added to the change.
            if (qty.ProductAuditGuid == Guid.Empty)
            {
                ProductAuditData audit = Database
                    .Query<ProductAuditData>("SELECT * FROM ProductAudit WHERE PRA_PRD_GUID = ? AND PRA_END_DATE is NULL", request.Product.Product.Guid)
                    .FirstOrDefault();

                if (audit != null)
                {
                    qty.ProductAuditGuid = audit.Guid;
                    change.Changes.Add("PRE_PRA_GUID", qty.ProductAuditGuid);
                }
            }

            // The change is built before the audit lookup but tracked after it and after the
            // database write, so it includes any audit link just added.
            Database.Update(qty);
            tracker.Track(change);
        }
    }
}
