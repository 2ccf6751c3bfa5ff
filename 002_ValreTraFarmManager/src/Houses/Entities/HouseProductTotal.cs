/*
 * Extends ProductTotal with the Guid of the house the totals belong to.
 */
using System;

namespace ValreTra.FarmManager.Houses.Entities
{
    public class HouseProductTotal : ProductTotal
    {
        public Guid HouseGuid { get; set; }
    }
}
