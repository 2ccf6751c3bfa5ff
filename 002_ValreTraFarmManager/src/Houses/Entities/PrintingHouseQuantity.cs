/*
 * Carries a house and product pair with its quantity and float weight, as a flat record with no
 * logic.
 */
using System;

namespace ValreTra.FarmManager.Houses.Entities
{
    public class PrintingHouseQuantity
    {
        public Guid HouseGuid { get; set; }
        public string HouseName { get; set; }
        public Guid ProductGuid { get; set; }
        public string ProductName { get; set; }
        public int Quantity { get; set; }
        public float Weight { get; set; }
    }
}
