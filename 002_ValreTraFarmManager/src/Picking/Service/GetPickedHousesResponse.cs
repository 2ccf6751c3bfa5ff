/*
 * Returns the houses with their picked flag, with picked houses listed first.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickedHousesResponse : Response
    {
        public List<PickedHouse> Houses { get; set; }
    }
}
