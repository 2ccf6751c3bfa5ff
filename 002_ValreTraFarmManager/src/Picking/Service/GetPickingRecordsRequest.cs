/*
 * Returns the picking records that one picker made on one day on the current device, identified by
 * IDeviceInfo.UniqueIdentity.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Device;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingRecordsRequest : Request
    {
        
        public Guid PickerGuid { get; set; }
        public DateTime Date { get; set; }
    }

    public class GetPickingRecordsRequestHandler : DatabaseRequestHandler<GetPickingRecordsRequest, GetPickingRecordsResponse>
    {
        private readonly IDeviceInfo device;
        public GetPickingRecordsRequestHandler(IDatabase database, IDeviceInfo device)
            : base(database)
        {
            this.device = device;
        }

        public override GetPickingRecordsResponse Handle(GetPickingRecordsRequest request)
        {
            
            // The time part of Date is dropped and PRE_DATE is compared for equality, so only rows
            // stored with exactly that date value match. Rows from other devices are excluded by
            // PRE_DEV_GUID.
            var records = Database.Query<PickedQuantity>("SELECT * FROM PickingRecord WHERE PRE_DATE=? and PRE_PKR_GUID=? and PRE_DEV_GUID=?", request.Date.Date,request.PickerGuid, device.UniqueIdentity);
            return new GetPickingRecordsResponse() { Records = records };
        }
    }

    public class GetPickingRecordsResponse : Response
    {
        public List<PickedQuantity> Records { get; set; }
    }
}
