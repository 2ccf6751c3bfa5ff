/*
 * Sums weight, product totals and per-currency sales for one house and flush. AddPrice accumulates
 * value and weight into one SaleValueWeight per currency, and Prices exposes that same dictionary,
 * not a copy.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Houses.Entities
{
    public class HouseTotal
    {
        readonly Dictionary<string, SaleValueWeight> prices = new Dictionary<string, SaleValueWeight>();

        public HouseTotal()
        {
            this.Products = new List<HouseProductTotal>();
        }

        public Guid HouseGuid { get; set; }
        public string HouseName { get; set; }
        public decimal Weight { get; set; }
        public int Flush { get; set; }

        public List<HouseProductTotal> Products { get; private set; }

        /// <summary>
        /// SaleValueWeight is a class, so adding to s updates the object already stored in the
        /// dictionary. Example: AddPrice("EUR", 50, 10) called twice leaves Value 100 and Weight
        /// 20.
        /// </summary>
        public void AddPrice(string currency, decimal p, decimal w)
        {
            SaleValueWeight s;
            
            if(!this.prices.TryGetValue(currency, out s))
            {
                s = new SaleValueWeight();
                this.prices[currency] = s;
            }

            s.Value += p;
            s.Weight += w;
        }

        public Dictionary<string, SaleValueWeight> Prices
        {
            get
            {
                return this.prices;
            }
        }

        public class SaleValueWeight
        {
            public decimal Value { get; set; }
            public decimal Weight { get; set; }
        }
    }
}
