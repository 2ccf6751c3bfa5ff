/*
 * Selects one house and one day; the handler ignores the time part of Date.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using System;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickingHouseTotalRequest : Request
    {
        public DateTime Date { get; set; }
        public Guid HouseGuid { get; set; }
    }
}
