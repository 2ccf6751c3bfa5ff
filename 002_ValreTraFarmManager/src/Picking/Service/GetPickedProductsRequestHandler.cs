/*
 * For one picker, house and day, lists every active product with the quantity each device
 * recorded, sorted with picked products first. It gets active products and all devices through
 * Execute and loads the picker's records grouped by product. For each product it then adds one
 * PickedDeviceProduct per record. If this device has no record, it adds a zero entry for it, so
 * ThisDeviceQuantity is always set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Shell.Service;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedProductsRequestHandler : DatabaseRequestHandler<GetPickedProductsRequest, GetPickedProductsResponse>
    {
        private readonly IDeviceInfo device;

        public GetPickedProductsRequestHandler(IDatabase db, IDeviceInfo device) : base(db)
        {
            this.ReadOnly = true;
            this.device = device;
        }
        public override GetPickedProductsResponse Handle(GetPickedProductsRequest request)
        {
            var products = Execute<GetProductsRequest, GetProductsResponse>(new GetProductsRequest { ActiveOnly = true }).Products;
            var devices = Execute<Shell.Service.GetDevicesRequest, Shell.Service.GetDevicesResponse>(new GetDevicesRequest()).Devices
                        .ToDictionary(d => d.Guid);
            // ToLookup allows several records per product, for example one from each device. A
            // product without rows is absent, and Contains is false for it.
            var pickedProductInfos = Database.Query<Info>(
                    "SELECT PRE_GUID Guid, PRE_DEV_GUID DeviceGuid, PRE_PRD_GUID ProductGuid, PRE_QUANTITY Quantity " +
                    "FROM PICKINGRECORD " +
                    "WHERE PRE_DATE=? AND PRE_HSE_GUID=? AND PRE_PKR_GUID=? ",
                    request.Date.Date, request.HouseGuid, request.PickerGuid)
                .ToLookup(p => p.ProductGuid);
            var pickedProducts = new List<PickedProduct>();
            foreach (var p in products)
            {
                var pp = new PickedProduct();
                pp.Product = p;
                pp.Quantities = new List<PickedDeviceProduct>();
                var thisDevice = false;
                if (pickedProductInfos.Contains(p.Guid))
                {
                    pp.IsPicked = true;
                    foreach (var pi in pickedProductInfos[p.Guid])
                    {
                        // The flag is needed only to decide below whether this device still lacks
                        // an entry for the product.
                        if (!thisDevice && pi.DeviceGuid == device.UniqueIdentity)
                        {
                            thisDevice = true;
                        }
                        // Every record's device must be among those GetDevicesRequest returns, or
                        // this dictionary indexer throws KeyNotFoundException.
                        var d = devices[pi.DeviceGuid];
                        var deviceProduct = new PickedDeviceProduct();
                        deviceProduct.Product = p;
                        deviceProduct.Guid = pi.Guid;
                        deviceProduct.DeviceName = d.Name + (pi.DeviceGuid == device.UniqueIdentity ? " (this pc)" : string.Empty);
                        deviceProduct.DeviceGuid = pi.DeviceGuid;
                        deviceProduct.Quantity = pi.Quantity;
                        pp.Quantities.Add(deviceProduct);
                        // If this device has several records for one product, ThisDeviceQuantity
                        // ends as the last of them.
                        if (pi.DeviceGuid == device.UniqueIdentity)
                            pp.ThisDeviceQuantity = deviceProduct;
                    }
                }
                // The added entry has Quantity 0 and no Guid set. It is also appended to
                // Quantities, so the list always contains this device.
                if (!thisDevice)
                {
                    var deviceProduct = new PickedDeviceProduct();
                    deviceProduct.Product = p;
                    deviceProduct.DeviceName = device.Name + " (this pc)";
                    deviceProduct.DeviceGuid = device.UniqueIdentity;
                    deviceProduct.Quantity = 0;
                    pp.Quantities.Add(deviceProduct);
                    pp.ThisDeviceQuantity = deviceProduct;
                }
                pickedProducts.Add(pp);
            }
            // Picked products come first, then by ascending Order. Unpicked products stay in the
            // list, since every active product gets an entry.
            pickedProducts.Sort((a, b) =>
            {
                int r = b.IsPicked.CompareTo(a.IsPicked);
                if (r == 0)
                    r = a.Product.Order.CompareTo(b.Product.Order);
                return r;
            });
            return new GetPickedProductsResponse(pickedProducts);
        }
        /// <summary>
        /// Receives the columns by their SQL aliases: Guid, DeviceGuid, ProductGuid and Quantity.
        /// </summary>
        class Info
        {
            public Guid Guid { get; set; }
            public Guid DeviceGuid { get; set; }
            public Guid ProductGuid { get; set; }
            public int Quantity { get; set; }
        }
    }
}
