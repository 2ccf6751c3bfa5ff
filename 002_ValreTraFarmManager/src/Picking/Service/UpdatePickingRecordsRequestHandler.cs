/*
 * Saves a batch of picking records, inserting each record whose Guid is empty and updating the
 * others. It queues one PickingRecord change per record, in list order. Records are changed in
 * place, so the caller's objects end up with their new Guid, device, farm and timestamps.
 */
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickingRecordsRequestHandler : DatabaseRequestHandler<UpdatePickingRecordsRequest, UpdatePickingRecordsResponse>
    {
        private readonly IChangeTracker tracker;
        private readonly IUserService user;
        private readonly IDeviceInfo device;

        public UpdatePickingRecordsRequestHandler(IDatabase database, IChangeTracker tracker, IDeviceInfo device, IUserService userService)
            : base(database)
        {
            this.tracker = tracker;
            this.user = userService;
            this.device = device;
            this.ReadOnly = false;
        }

        public override UpdatePickingRecordsResponse Handle(UpdatePickingRecordsRequest request)
        {
            foreach (var record in request.Records)
            {
                var change = new Change();
                change.TableName = "PickingRecord";
                change.Priority = ChangePriority.Normal;

                // An empty Guid marks a new record. Before it is inserted, it is stamped with this
                // device's identity, a new Guid, the current user's farm and the current time.
                if (record.Guid == Guid.Empty)
                {
                    change.ChangeType = ChangeType.Insert;
                    record.DeviceGuid = device.UniqueIdentity;
                    record.Guid = Guid.NewGuid();
                    record.FarmGuid = user.User.FarmGuid;
                    record.CreatedTime = DateTime.Now;
                    record.UpdatedTime = DateTime.Now;
                    Database.Insert(record);

                    // The insert change carries every stored field. ProductAuditGuid is passed on
                    // as the caller set it, with no audit lookup here.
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
                }
                else
                {
                    // An update refreshes UpdatedTime whichever device created the record. The
                    // change sends only the key, the quantity and the update time.
                    change.ChangeType = ChangeType.Update;
                    record.UpdatedTime = DateTime.Now;
                    Database.Update(record);

                    change.Changes.Add("PRE_GUID", record.Guid);
                    change.Changes.Add("PRE_QUANTITY", record.Quantity);
                    change.Changes.Add("PRE_UPDATED_TIME", record.UpdatedTime);
                }

                // Each record's change is tracked after its own database write.
                this.tracker.Track(change);
            }

            return new UpdatePickingRecordsResponse();
        }
    }
}
