/*
 * Response holding house rows sorted by name, limited to non-"N" flags when ActiveOnly was set.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Houses.Data;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetHousesResponse : Response
    {
        public List<HouseData> Houses { get; set; }
    }
}
