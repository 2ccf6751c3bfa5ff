/*
 * Lists the kiosk entries: the houses sorted by name, followed by the combined Overview entry.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingOverviewKioskDataResponse : Response
    {
        public List<PickingOverviewKioskHouse> Houses { get; set; }
    }
}
