/*
 * Response holding one HouseTotal per house with recorded weight in the range, ordered by house
 * name.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Houses.Entities;

namespace ValreTra.FarmManager.Houses.Service
{
    public class GetHouseQuantitiesResponse : Response
    {
        public List<HouseTotal> Houses { get; set; }
    }
}
