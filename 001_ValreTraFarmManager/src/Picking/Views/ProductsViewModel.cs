/*
 * Shows the product list together with the average picking value per weight for each category.
 * ShowProducts loads the list. An empty list opens the add dialog at once; otherwise the category
 * averages are built. Selecting a product, adding one and reactivating one each first pass a
 * level-2 authentication prompt. The add and update modals then report back through ProductAdded,
 * ProductUpdated and ProductRemoved, which change Products and rebuild Categories. The lists given
 * to SetupTypes and SetupSystemProducts are handed to those modals, so they need to be set before
 * a modal opens.
 */
using Caliburn.Micro;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValreTra.FarmManager.Picking.Views
{
    public class ProductsViewModel : ViewModelBase, IProductsView
    {
        private ProductData selectedProduct;

        /// <summary>
        /// Average rows bound to the view; BuildCategories always places the "All" row last.
        /// </summary>
        private List<ProductAvgPrice> categories;

        private List<ProductType> types;

        private List<ProductType> systemProducts;

        public ObservableCollection<ProductData> Products
        {
            get; private set;
        }

        public override string Title
        {
            get { return "Products"; }
        }

        public string PickingPricePerWeightHeader
        {
            get { return "Picking price/" + FarmConfiguration.WeightUnit; }
            // Any value assigned here is discarded; the header always comes from the configured
            // weight unit.
            set { }
        }

        public override void Show()
        {
            base.Show();
            shell.ResetContentPanel();
            shell.ShowInContentPanel(this);
        }

        public void SetupTypes(List<ProductType> types)
        {
            this.types = types;
        }

        public void SetupSystemProducts(List<ProductType> systemProducts)
        {
            this.systemProducts = systemProducts;
        }

        public void ShowProducts(List<ProductData> products)
        {
            // The collection is replaced rather than refilled, so the property change notification
            // is what makes bindings pick up the new instance.
            Products = new ObservableCollection<ProductData>(products);
            this.NotifyOfPropertyChange(nameof(Products));
            // BuildCategories is skipped for an empty list because Average over no values throws,
            // and the "All" row always averages something.
            if (products != null && products.Count == 0)
            {
                Add();
            }
            else
            {
                BuildCategories();
            }
        }

        public Action ReactivateProduct { get; set; }

        public void Reactivate()
        {
            AuthenticateViewModel authenticateViewModel = new AuthenticateViewModel();
            authenticateViewModel.ShowLevel2(delegate (bool valid)
            {
                if (valid)
                {
                    // The callback is copied to a local so the null check and the call use the
                    // same delegate.
                    Action reactivateProduct = ReactivateProduct;
                    if (reactivateProduct != null)
                    {
                        reactivateProduct();
                    }
                }
            });
        }

        public ProductData SelectedProduct
        {
            get { return this.selectedProduct; }
            set
            {
                // Assigning the current value again returns here, which stops the delayed reset
                // below from looping.
                if (object.Equals(value, this.selectedProduct)) return;

                this.selectedProduct = value;
                NotifyOfPropertyChange(() => SelectedProduct);

                if (selectedProduct != null)
                {
                    ProductSelected(this.selectedProduct);
                }

                // About 200 ms later the selection is cleared on the UI thread, so the same row
                // can be clicked again. That null assignment re-enters this setter, skips
                // ProductSelected and schedules one more reset, which finds the value already null
                // and returns.
                Task.Factory.StartNew(() => System.Threading.Thread.Sleep(200))
                            .ContinueWith(t => this.SelectedProduct = null, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        private void ProductSelected(ProductData product)
        {
            AuthenticateViewModel authenticateViewModel = new AuthenticateViewModel();
            authenticateViewModel.ShowLevel2(delegate (bool valid)
            {
                if (valid)
                {
                    // Each list holds the distinct values from the current products, sorted with
                    // the default string comparer; for example "Veg", "Fruit", "Veg" gives
                    // "Fruit", "Veg".
                    shell.ShowInModal(new UpdateProductViewModel(product, Products.Select((ProductData p) => p.Category).Distinct()
                        .OrderBy(delegate (string s)
                        {
                            return s;
                        })
                        .ToList(), Products.Select((ProductData p) => p.SubCategory).Distinct()
                        .OrderBy(delegate (string s)
                        {
                            return s;
                        })
                        .ToList(), types, systemProducts, ProductUpdated, ProductRemoved));
                }
            });
        }


        public void Add()
        {
            AuthenticateViewModel authenticateViewModel = new AuthenticateViewModel();
            authenticateViewModel.ShowLevel2(delegate (bool valid)
            {
                if (valid)
                {
                    shell.ShowInModal(new AddProductViewModel(Products.Select((ProductData p) => p.Category).Distinct()
                        .OrderBy(delegate (string s)
                        {
                            return s;
                        })
                        .ToList(), Products.Select((ProductData p) => p.SubCategory).Distinct()
                        .OrderBy(delegate (string s)
                        {
                            return s;
                        })
                        .ToList(), types, systemProducts, ProductAdded));
                }
            });
        }

        private void ProductAdded(ProductData product)
        {
            // The new item is appended and then reordered by SortProducts, which also rebuilds the
            // averages.
            Products.Add(product);
            SortProducts();
        }

        private void ProductRemoved(ProductData product)
        {
            Products.Remove(product);
            // An empty collection gets an empty averages list, because BuildCategories would throw
            // when averaging no values.
            if (Products.Count > 0)
            {
                BuildCategories();
            }
            else
            {
                Categories = new List<ProductAvgPrice>();
            }
        }


        private void ProductUpdated(ProductData product)
        {
            // Re-sorts and recomputes the averages from whatever Products now holds.
            SortProducts();
        }

        private void SortProducts()
        {
            // OrderBy is stable, so products with equal Order keep their current relative order; a
            // new collection is created, which needs the notification below.
            Products = Products.OrderBy((ProductData p) => p.Order).ToObservableCollection();
            this.NotifyOfPropertyChange(nameof(Products));
            BuildCategories();
        }

        /// <summary>
        /// Products with Fruit 2.0, Fruit 4.0 and a blank category 1.0 give "Fruit" 3.0 and "No
        /// category" 1.0. The "All" row is 2.33…, the mean of all three product values, not the
        /// mean of the two category averages.
        /// </summary>
        private void BuildCategories()
        {
            Dictionary<string, List<decimal>> categoryDictionary = new Dictionary<string, List<decimal>>();

            foreach (ProductData product in Products)
            {
                string category = product.Category;
                if (string.IsNullOrWhiteSpace(category))
                {
                    category = "No category";;
                }

                if (!categoryDictionary.ContainsKey(category))
                {
                    categoryDictionary[category] = new List<decimal>();
                }

                categoryDictionary[category].Add(product.PickingValuePerWeight);
            }

            var categories = new List<ProductAvgPrice>();
            List<decimal> allAvgs = new List<decimal>();
            foreach (var kvp in categoryDictionary)
            {
                ProductAvgPrice avg = new ProductAvgPrice { Category = kvp.Key, AvgPrice = kvp.Value.Average() };
                categories.Add(avg);
                allAvgs.AddRange(kvp.Value);
            }
            // Sorting happens before "All" is added, so "All" stays at the end whatever its
            // spelling.
            categories.Sort((a, b) =>  string.Compare(a.Category, b.Category, StringComparison.OrdinalIgnoreCase));

            categories.Add(new ProductAvgPrice { Category = "All", AvgPrice = allAvgs.Average() });

            Categories = categories;
        }

        public List<ProductAvgPrice> Categories
        {
            get { return this.categories; }
            set
            {
                // List<T> compares by reference, so each freshly built list always raises the
                // notification.
                if (object.Equals(value, this.categories)) return;

                this.categories = value;
                NotifyOfPropertyChange(() => Categories);
            }
        }
    }

    /// <summary>
    /// One row of the category average grid.
    /// </summary>
    public class ProductAvgPrice
    {
        public string Category { get; set; }

        public decimal AvgPrice { get; set; }
    }
}
