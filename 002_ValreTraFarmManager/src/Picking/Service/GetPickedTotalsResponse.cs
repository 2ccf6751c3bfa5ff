/*
 * Holds the picked-totals result: one PickedQuantity per picker, the products seen, and the
 * categories as ProductData entries. It also declares a picker bonus request that carries a from
 * date and a to date.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Picking.Data;


namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedTotalsResponse : ValreTra.FarmManager.Infrastructure.ServiceLayer.Response
    {
        public List<Entities.PickedQuantity> Properties { get; set; }

        public List<ProductData> Products { get; set; }
        
        public List<ProductData> Categories { get; set; }
    }
    
    public class GetPickerBonusRequest : ValreTra.FarmManager.Infrastructure.ServiceLayer.Request
    {
        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }
    }
}
