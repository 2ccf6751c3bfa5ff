/*
 * Backs a form for entering a new contact: name, reference, email, customer and supplier flags,
 * currency, and a list of products, each with its own reference, price and crate size for that
 * contact. Show resets every field and loads the products the user can pick from. AddProduct moves
 * the selected product out of Products into AddedProducts and remembers it in usedProducts, and
 * RemoveProduct moves it back. Save builds a ContactData from the fields, hands it once to the Add
 * callback and then closes the view. Setters raise change notifications for themselves and for
 * dependent values such as CanSave, CanAddProduct and Message, so bound controls refresh.
 */
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ValreTra.FarmManager.Stock.Views
{
    public class AddContactViewModel : ViewModelBase, IAddContactView
    {
        private bool isCustomer;
        private bool isSupplier;
        private string name;
        private string reference;
        private ProductData selectedProduct;
        private string productReference;
        private decimal price;
        private ObservableCollection<ProductData> products;
        private Currency currency;
        private string priceHeader;
        private string email;
        private int? crateSize;
        private bool showGrades;
        /// <summary>
        /// Holds the products AddProduct takes out of Products, so RemoveProduct can look them up
        /// by Guid and return them to the pick list.
        /// </summary>
        private readonly List<ProductData> usedProducts = new List<ProductData>();
        private bool restrictProducts = true;

        public AddContactViewModel()
        {
            this.IsCustomer = true;
            this.AddedProducts = new ObservableCollection<ContactProductData>();
            this.Currencies = CurrencyCodeMapper.GetCurrencies();
            // FirstOrDefault yields null when no currency matches the configured code. Because
            // currency starts as null, the setter then returns early, and CanSave stays false
            // until the user picks a currency.
            this.Currency = this.Currencies.FirstOrDefault(c => c.Code.Equals(FarmConfiguration.Currency));
        }

        public override string Title => Locale.Current.GetText("CONTACTS_NEW_CONTACT");

        public string Reference
        {
            get
            {
                return this.reference;
            }
            set
            {
                if (value == this.reference)
                    return;

                this.reference = value;
                this.NotifyOfPropertyChange(() => this.Reference);
                // CanSave reads Reference, so it is announced again whenever Reference changes.
                this.NotifyOfPropertyChange(() => this.CanSave);
            }
        }

        public Currency Currency
        {
            get
            {
                return this.currency;
            }
            set
            {
                if (value == this.currency)
                    return;

                this.currency = value;
                this.NotifyOfPropertyChange(() => this.Currency);
                this.NotifyOfPropertyChange(() => this.CanSave);

                // Keeps the price column header in step with the symbol of the chosen currency.
                this.PriceHeader = Locale.Current.GetCurrencySymbol(this.Currency.Code);
            }
        }

        public List<Currency> Currencies { get; private set; }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                if (value == this.name)
                    return;

                this.name = value;
                this.NotifyOfPropertyChange(() => this.Name);
                this.NotifyOfPropertyChange(() => this.CanSave);
            }
        }

        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                if (value == this.email)
                    return;

                this.email = value;
                this.NotifyOfPropertyChange(() => this.Email);
                this.NotifyOfPropertyChange(() => this.CanSave);
            }
        }

        public bool IsSupplier
        {
            get
            {
                return this.isSupplier;
            }
            set
            {
                if (value.Equals(this.isSupplier))
                    return;

                this.isSupplier = value;
                this.NotifyOfPropertyChange(() => this.IsSupplier);
            }
        }

        public bool IsCustomer
        {
            get
            {
                return this.isCustomer;
            }
            set
            {
                if (value.Equals(this.isCustomer))
                    return;

                this.isCustomer = value;
                this.NotifyOfPropertyChange(() => this.IsCustomer);
            }
        }

        /// <summary>
        /// Setting RestrictProducts or ShowGrades raises no change notification; Show announces
        /// them after resetting.
        /// </summary>
        public bool RestrictProducts
        {
            get
            {
                return this.restrictProducts;
            }
            set
            {
                this.restrictProducts = value;
            }
        }

        public bool ShowGrades
        {
            get
            {
                return this.showGrades;
            }
            set
            {
                this.showGrades = value;
            }
        }

        public string PriceHeader
        {
            get
            {
                return this.priceHeader;
            }
            set
            {
                if (value == this.priceHeader)
                    return;

                this.priceHeader = value;
                this.NotifyOfPropertyChange(() => this.PriceHeader);
            }
        }

        public ObservableCollection<ProductData> Products
        {
            get
            {
                return this.products;
            }
            set
            {
                if (object.Equals(value, this.products))
                    return;

                this.products = value;
                this.NotifyOfPropertyChange(() => this.Products);
            }
        }

        public ProductData SelectedProduct
        {
            get
            {
                return this.selectedProduct;
            }
            set
            {
                if (object.Equals(value, this.selectedProduct))
                    return;

                this.selectedProduct = value;
                this.NotifyOfPropertyChange(() => this.SelectedProduct);
                // CanAddProduct and Message both read SelectedProduct, so they are announced again
                // here.
                this.NotifyOfPropertyChange(() => this.CanAddProduct);

                this.NotifyOfPropertyChange(() => this.Message);
            }
        }

        public string ProductReference
        {
            get
            {
                return this.productReference;
            }
            set
            {
                if (value == this.productReference)
                    return;

                this.productReference = value;
                this.NotifyOfPropertyChange(() => this.ProductReference);
                this.NotifyOfPropertyChange(() => this.CanAddProduct);
            }
        }

        public int? CrateSize
        {
            get
            {
                return this.crateSize;
            }
            set
            {
                if (value == this.crateSize)
                    return;

                this.crateSize = value;
                this.NotifyOfPropertyChange(() => this.CrateSize);
            }
        }

        public decimal Price
        {
            get
            {
                return this.price;
            }
            set
            {
                if (value == this.price)
                    return;

                this.price = value;
                this.NotifyOfPropertyChange(() => this.Price);
                this.NotifyOfPropertyChange(() => this.CanAddProduct);

                // Message divides Price by the product weight, so it must be recomputed when the
                // price changes.
                this.NotifyOfPropertyChange(() => this.Message);
            }
        }

        public bool CanAddProduct
        {
            // Only a selected product is required, so an empty reference or a zero price still
            // lets the user add it.
            get { return this.SelectedProduct != null; }
            set { }
        }

        public string Message
        {
            get
            {
                // Returns empty text until there is a product with positive weight and a non-zero
                // price, which also keeps the divisions below from dividing by zero.
                if (this.SelectedProduct == null || (this.Price == decimal.Zero) || this.selectedProduct.Weight <= 0)
                    return string.Empty;

                // For example, a price of 12 on a product whose weight converts to 6 kg shows
                // 2/kg, formatted in the current currency.
                var perKg = this.Price / this.selectedProduct.Weight.ToKg();
                var perLb = this.Price / this.selectedProduct.Weight.ToLb();

                return string.Format("{0}/kg   {1}/lb", perKg.ToCurrencyString(Currency.Code), perLb.ToCurrencyString(Currency.Code));
            }
        }

        public void AddProduct()
        {
            // The sanity check runs only when both weight and price are positive. Otherwise the
            // product is added without a prompt.
            if (selectedProduct.Weight > 0 && this.Price > 0)
            {
                var perLb = this.Price / this.selectedProduct.Weight.ToLb();
                // Price 20 on a product of 0.5 lb gives 40/lb and passes silently. Price 10 on 0.5
                // lb gives 20/lb, below 30, so the user is asked to confirm. Answering No leaves
                // the method with every entry field kept as it was.
                if (perLb < 30 || perLb > 90)
                {
                    if (this.MessageBoxShow(string.Format("This product price {0} works out as {1}/lb. Are you sure this is correct? Click No to change the price.", Price.ToCurrencyString(Currency.Code), perLb.ToCurrencyString(Currency.Code)), "Product Price", MessageBoxButton.YesNo) == MessageBoxResult.No)
                        return;
                }
            }

            var newProductd = new ContactProductData();
            newProductd.ProductGuid = this.selectedProduct.Guid;
            newProductd.ProductName = this.selectedProduct.Name;
            newProductd.Reference = this.ProductReference;
            newProductd.Value = this.Price;
            newProductd.CrateSize = this.CrateSize;

            // The product leaves the pick list so it cannot be added twice, and usedProducts keeps
            // it for RemoveProduct.
            this.usedProducts.Add(this.selectedProduct);
            this.Products.Remove(this.selectedProduct);

            this.AddedProducts.Add(newProductd);

            // Clearing the entry fields readies the form for the next line. Setting
            // SelectedProduct to null also turns CanAddProduct false and empties Message.
            this.SelectedProduct = null;
            this.ProductReference = null;
            this.Price = decimal.Zero;
            this.CrateSize = null;

            // Announces the Products property itself, in addition to the change notice the
            // collection raises for the removal.
            this.NotifyOfPropertyChange(() => this.Products);
        }

        public void RemoveProduct(ContactProductData product)
        {
            this.AddedProducts.Remove(product);

            // Finds the original ProductData by Guid, because a ContactProductData carries only
            // the guid and name of its product.
            this.Products.Add(this.usedProducts.Find(p => p.Guid == product.ProductGuid));
        }

        public ObservableCollection<ContactProductData> AddedProducts { get; private set; }

        public bool CanSave
        {
            // Email, crate sizes and products are not required for saving.
            get { return !string.IsNullOrWhiteSpace(this.Reference) && !string.IsNullOrWhiteSpace(this.Name) && this.Currency != null; }
            set { }
        }

        public void Save()
        {
            var contact = new ContactData();

            contact.Active = true;

            contact.Reference = this.Reference;
            contact.Name = this.Name;

            contact.IsCustomer = this.IsCustomer;
            contact.IsSupplier = this.IsSupplier;
            // Stores the currency code, or null when no currency is selected.
            contact.Currency = this.Currency?.Code;
            contact.Email = this.Email;
            contact.RestrictProducts = this.RestrictProducts;
            contact.ShowGrades = this.ShowGrades;

            contact.Products.AddRange(this.AddedProducts);

            // The callback is read and cleared before it runs, so each assignment of Add receives
            // at most one contact. A callback that assigns Add again during the call keeps its new
            // value.
            var add = Add;
            Add = null;
            add?.Invoke(contact);

            // Closing goes through Cancel, so saving and cancelling leave the view the same way.
            this.Cancel();
        }

        public void Cancel()
        {
            this.Close();
        }

        public void Show(List<ProductData> products)
        {
            // The view is displayed first, and every field is then reset below.
            this.shell.ShowInContentPanel(this, true);

            // A new contact starts afresh: this single view model still holds the last one entered.
            this.Name = null;
            this.Reference = null;
            this.Email = null;
            this.IsCustomer = true;
            this.IsSupplier = false;
            this.RestrictProducts = true;
            this.ShowGrades = false;
            this.NotifyOfPropertyChange(() => this.RestrictProducts);
            this.NotifyOfPropertyChange(() => this.ShowGrades);
            // Restores the configured default currency. When it differs from the current one, the
            // Currency setter also refreshes PriceHeader and CanSave.
            this.Currency = this.Currencies.FirstOrDefault(c => c.Code.Equals(FarmConfiguration.Currency));
            this.SelectedProduct = null;
            this.ProductReference = null;
            this.Price = decimal.Zero;
            this.CrateSize = null;
            // Both lists are emptied, so products chosen for the previous contact neither appear
            // as added nor remain for RemoveProduct to find.
            this.AddedProducts.Clear();
            this.usedProducts.Clear();
            // Products is loaded last from the caller's list. AddProduct and RemoveProduct then
            // move entries between it and AddedProducts.
            this.Products = products.ToObservableCollection();
        }

        /// <summary>
        /// Set by the opener before Save runs. Save clears it after taking the value.
        /// </summary>
        public Action<ContactData> Add { get; set; }
    }
}
