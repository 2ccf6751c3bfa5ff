using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ValreTra.FarmManager.Houses.Entities;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// One row of the house overview: a house's weight, its products with their categories and
    /// sub-categories, and its sale values per currency. The overview's Total row adds up every
    /// house.
    /// </summary>
    public class HouseTotalView : PropertyChangedBase
    {
        private readonly Dictionary<string, HouseTotal.SaleValueWeight> prices = new Dictionary<string, HouseTotal.SaleValueWeight>();
        private decimal weight;

        public HouseTotalView()
        {
            Products = new List<HouseProductTotal>();
            ProductCategories = new List<ProductTotal>();
            ProductSubCategories = new List<ProductTotal>();
        }

        public Guid HouseGuid { get; set; }

        public string HouseName { get; set; }

        public decimal Weight
        {
            get { return weight; }
            set
            {
                weight = value;
                NotifyOfPropertyChange(() => Weight);
            }
        }

        public List<HouseProductTotal> Products { get; private set; }

        public List<ProductTotal> ProductCategories { get; private set; }

        /// <summary>
        /// Only products with a sub-category are counted here, each under its own category.
        /// </summary>
        public List<ProductTotal> ProductSubCategories { get; private set; }

        public IEnumerable<ProductTotal> SubCategories(string category)
        {
            return ProductSubCategories.Where(s => string.Equals(s.ProductCategory, category));
        }

        public void ResetSalesValues()
        {
            prices.Clear();
        }

        /// <summary>
        /// Sale value and weight are added up per currency.
        /// </summary>
        public void AddPrice(string currency, decimal value, decimal weight)
        {
            HouseTotal.SaleValueWeight s;
            if (!prices.TryGetValue(currency, out s))
            {
                s = new HouseTotal.SaleValueWeight();
                prices[currency] = s;
            }

            s.Value += value;
            s.Weight += weight;
        }

        public void ResetProductValues()
        {
            Products.Clear();
            ProductCategories.Clear();
            ProductSubCategories.Clear();
        }

        /// <summary>
        /// Replaces the products with copies of the house's products and works out each one's share
        /// of this house's weight.
        /// </summary>
        public void SetProducts(List<HouseProductTotal> products)
        {
            ResetProductValues();
            AddProducts(products);
            SetPercentages();
        }

        /// <summary>
        /// Adds the quantities and weights to the same product's, matched by ProductGuid; a product
        /// seen for the first time is copied, so the house's own totals are never changed.
        /// </summary>
        public void AddProducts(List<HouseProductTotal> products)
        {
            foreach (var product in products)
            {
                var item = Products.FirstOrDefault(p => p.ProductGuid == product.ProductGuid);
                if (item == null)
                {
                    item = new HouseProductTotal
                    {
                        HouseGuid = HouseGuid,
                        ProductGuid = product.ProductGuid,
                        ProductName = product.ProductName,
                        ProductWeight = product.ProductWeight,
                        ProductOrder = product.ProductOrder,
                        ProductCategory = product.ProductCategory,
                        ProductSubCategory = product.ProductSubCategory
                    };
                    Products.Add(item);
                }

                item.Quantity += product.Quantity;
                item.Weight += product.Weight;
            }
        }

        /// <summary>
        /// Drops the products of which nothing was picked, then works out the share of this weight
        /// for the rest, their categories and their sub-categories.
        /// </summary>
        public void RemoveEmptyProductsAndSetPercentage()
        {
            Products.RemoveAll(p => p.Quantity == 0);
            SetPercentages();
        }

        private void SetPercentages()
        {
            Products.Sort((a, b) => a.ProductOrder.CompareTo(b.ProductOrder));
            foreach (var product in Products)
                product.SetPercentage(Weight);

            ProductCategories.Clear();
            ProductCategories.AddRange(Products.GroupBy(p => p.ProductCategory).Select(g => Sum(g, g.Key, null)));

            ProductSubCategories.Clear();
            ProductSubCategories.AddRange(Products.Where(p => !string.IsNullOrWhiteSpace(p.ProductSubCategory))
                .GroupBy(p => new { p.ProductCategory, p.ProductSubCategory })
                .Select(g => Sum(g, g.Key.ProductCategory, g.Key.ProductSubCategory)));
        }

        private ProductTotal Sum(IEnumerable<HouseProductTotal> products, string category, string subCategory)
        {
            var total = new ProductTotal
            {
                ProductCategory = category,
                ProductSubCategory = subCategory,
                Quantity = products.Sum(p => p.Quantity),
                Weight = products.Sum(p => p.Weight)
            };
            total.SetPercentage(Weight);
            return total;
        }
    }
}
