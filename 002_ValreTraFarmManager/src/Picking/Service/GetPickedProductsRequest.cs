/*
 * Names the day, house and picker whose picked products are wanted. All three values are set only
 * through the constructor, and the handler uses only the date part of Date.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedProductsRequest : Request
    {
        public DateTime Date { get; private set; }
        public Guid HouseGuid { get; private set; }
        public Guid PickerGuid { get; private set; }
        public GetPickedProductsRequest(DateTime date, Guid houseGuid, Guid pickerGuid)
        {
            this.Date = date;
            this.HouseGuid = houseGuid;
            this.PickerGuid = pickerGuid;
        }
    }
}
