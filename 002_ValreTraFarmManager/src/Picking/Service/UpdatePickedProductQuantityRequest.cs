/*
 * Carries a picked quantity change for one date, house, picker and product, together with the
 * device-level entry whose Guid and Quantity the handler reads and whose Guid it may fill in. The
 * constructor rejects a null house, picker, product or device product, so the handler can use them
 * without checks. The request reports Up as its sync direction.
 */
using System;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Picking.Service
{
    public class UpdatePickedProductQuantityRequest : Infrastructure.ServiceLayer.Request
    {
        public DateTime Date { get; private set; }

        public PickedHouse House { get; private set; }

        public PickedPicker Picker { get; private set; }

        public PickedDeviceProduct DeviceProduct { get; private set; }

        public PickedProduct Product { get; private set; }

        public UpdatePickedProductQuantityRequest(DateTime date, PickedHouse house, PickedPicker picker, PickedProduct product, PickedDeviceProduct deviceProduct)
        {
            if (house == null)
                throw new ArgumentNullException("house");

            if (picker == null)
                throw new ArgumentNullException("picker");

            if (product == null)
                throw new ArgumentNullException("product");

            if (deviceProduct == null)
                throw new ArgumentNullException("deviceProduct");

            // Date is stored with its time of day; the handler keeps only its date part.
            this.Date = date;
            this.House = house;
            this.Picker = picker;
            this.DeviceProduct = deviceProduct;
            this.Product = product;
        }

        public override SyncDirection? SyncDirection
        {
            get
            {
                return Sync.SyncDirection.Up;
            }
        }
    }
}
