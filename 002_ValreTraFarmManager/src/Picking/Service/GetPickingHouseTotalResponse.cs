/*
 * Holds the per-product summed quantities for the requested house and day.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingHouseTotalResponse : Response
    {
        public List<PickingHouseTotalData> Totals { get; set; }
    }
}
