/*
 * View model for a form that records a new stock receipt or despatch, or edits an existing one,
 * with customer, date, reference, notes and a list of product lines. The caller loads customers
 * with SetCustomers and the catalog with SetProducts. It then opens the form with Show(receipt,
 * showValue) for a new record or Show(transaction, showValue) for an existing one.
 * SelectedProduct, CrateQuantity, CrateSize and UnitCount feed a derived Count, and AddProduct
 * turns that entry into a detail line in AddedProducts. SaveTransaction rebuilds the transaction's
 * details, per-product totals, weight and value, and hands the result to the Add or Update
 * callback. DeleteTransaction hands it to Delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    public class AddDispatchViewModel : ViewModelBase, IAddDispatchView, IView
    {
        private DateTime date;
        private ContactData selectedCustomer;
        private string reference;
        private string notes;
        private ContactProductData selectedProduct;
        private int? crateQuantity;
        private int? crateSize;
        private int? count;
        private decimal? unitPrice;
        private string palletReference;
        private bool showPrice;
        private StockTransactionData transaction;
        private bool canDelete;
        /// <summary>
        /// Lines taken off an existing transaction that already had a Guid; they are cleared on
        /// each Show and passed to Update so the caller can act on them.
        /// </summary>
        private readonly List<StockTransactionDetailData> removedProducts = new List<StockTransactionDetailData>();
        private bool receipt;
        private bool despatch;
        private int? unitCount;
        /// <summary>
        /// Every catalog product wrapped as a ContactProductData by SetProducts; SelectedCustomer
        /// appends these to AllProducts unless the customer restricts products.
        /// </summary>
        private readonly List<ContactProductData> products = new List<ContactProductData>();
        public AddDispatchViewModel()
        {
            Customers = new System.Collections.ObjectModel.ObservableCollection<ContactData>();
            AllProducts = new System.Collections.ObjectModel.ObservableCollection<ContactProductData>();
            AddedProducts = new System.Collections.ObjectModel.ObservableCollection<StockTransactionDetailData>();

            date = DateTime.Now.Date;
            PalletReference = "1";
        }

        /// <summary>
        /// Four titles from two flags: Despatch picks despatch or receipt, and a null transaction
        /// picks Record over Update.
        /// </summary>
        public override string Title => Despatch ? transaction == null ? "Record Despatch" : "Update Despatch" :
            transaction == null ? "Record Receipt" : "Update Receipt";
        public void Show(StockTransactionData transaction, bool showValue)
        {
            this.transaction = transaction;
            Receipt = transaction.Direction == StockTransactionDirection.In;
            // Set explicitly because the Receipt setter returns early when the value is unchanged,
            // and then it would not refresh Despatch.
            Despatch = !Receipt;
            ShowPrice = showValue;
            Reference = transaction.Reference;
            Notes = transaction.Notes;
            // The customer is looked up in Customers by Guid, so SetCustomers must run first; with
            // no match SelectedCustomer becomes null.
            if (transaction.ContactGuid.HasValue)
            {
                SelectedCustomer = Customers.FirstOrDefault(c => c.Guid == transaction.ContactGuid.Value);
            }
            Date = transaction.Date;
            AddedProducts.Clear();
            transaction.Details.ForEach(AddedProducts.Add);
            removedProducts.Clear();
            // Title and the two Can properties are computed, so their bindings are told to re-read
            // them here.
            NotifyOfPropertyChange(() => Title);
            NotifyOfPropertyChange(() => CanDeleteTransaction);
            NotifyOfPropertyChange(() => CanSaveTransaction);
        }
        public bool ShowPrice
        {
            get
            {
                return showPrice;
            }
            set
            {
                if (value == showPrice)
                {
                    return;
                }
                showPrice = value;
                NotifyOfPropertyChange(() => ShowPrice);
            }
        }
        public string Reference
        {
            get
            {
                return reference;
            }
            set
            {
                if (value == reference)
                {
                    return;
                }
                reference = value;
                NotifyOfPropertyChange(() => Reference);
            }
        }
        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                if (value == notes)
                {
                    return;
                }
                notes = value;
                NotifyOfPropertyChange(() => Notes);
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<ContactData> Customers { get; private set; }
        public System.Collections.ObjectModel.ObservableCollection<ContactProductData> AllProducts { get; private set; }
        public System.Collections.ObjectModel.ObservableCollection<StockTransactionDetailData> AddedProducts { get; private set; }

        public ContactData SelectedCustomer
        {
            get
            {
                return selectedCustomer;
            }
            set
            {
                if (Equals(value, selectedCustomer))
                {
                    return;
                }
                selectedCustomer = value;
                // AllProducts is rebuilt: the customer's own products come first, then the
                // catalog. The catalog is skipped only when RestrictProducts is true, so a null
                // customer still lists the whole catalog.
                AllProducts.Clear();
                selectedCustomer?.Products?.ForEach(AllProducts.Add);
                if (selectedCustomer?.RestrictProducts != true)
                {
                    products.ForEach(AllProducts.Add);
                }

                NotifyOfPropertyChange(() => SelectedCustomer);
                NotifyOfPropertyChange(() => CanSaveTransaction);
            }
        }

        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                if (value.Equals(date))
                {
                    return;
                }
                date = value;
                NotifyOfPropertyChange(() => Date);
            }
        }
        public override void Show()
        {
            base.Show();
            shell.ShowInContentPanel(this, true);
        }
        public void SetCustomers(List<ContactData> customers)
        {
            // Sorts the caller's list in place by name, case-insensitively, before copying it into
            // Customers.
            customers.Sort((l,r) => String.Compare(l.Name, r.Name, StringComparison.OrdinalIgnoreCase));
            Customers.Clear();
            customers.ForEach(Customers.Add);
        }

        /// <summary>
        /// The catalog product's CrateQuantity becomes the wrapper's CrateSize, so SelectedProduct
        /// sees a crate size for catalog items too.
        /// </summary>
        public void SetProducts(List<ProductData> products)
        {
            this.products.Clear();
            products.ForEach(p =>
            {
                this.products.Add(new ContactProductData()
                {
                    Active = true,
                    CrateSize = p.CrateQuantity,
                    ProductName = p.Name,
                    UnitWeight = p.Weight,
                    ProductGuid = p.Guid,
                    Product = p
                });
            });
        }

        /// <summary>
        /// True only with a customer and at least one line. The SelectedCustomer setter, Show,
        /// AddProduct and DeleteProduct each raise its change notification.
        /// </summary>
        public bool CanSaveTransaction
        {
            get { return SelectedCustomer != null && AddedProducts.Count > 0; }
            set
            {
            }
        }

        public void SaveTransaction()
        {
            // An existing transaction is updated in place and stamped with UpdatedDate; a new one
            // gets CreatedDate. SelectedCustomer must be set, since it is dereferenced below.
            var stockTransactionData = transaction ?? new StockTransactionData { CreatedDate = DateTime.Now };
            if (transaction != null)
                transaction.UpdatedDate = DateTime.Now;
            stockTransactionData.Contact = SelectedCustomer;
            stockTransactionData.ContactGuid = SelectedCustomer.Guid;
            stockTransactionData.Currency = SelectedCustomer.Currency;
            stockTransactionData.Date = Date;
            stockTransactionData.Direction = Receipt ? StockTransactionDirection.In : StockTransactionDirection.Out;
            stockTransactionData.Reference = Reference;
            stockTransactionData.Notes = Notes;
            // Every save resets the status to Pending and rebuilds details, weight and value from
            // scratch out of AddedProducts.
            stockTransactionData.Status = StockTransactionStatus.Pending;
            stockTransactionData.Details.Clear();
            stockTransactionData.Weight = 0.0m;
            stockTransactionData.Value = 0.0m;

            // Keyed by contact product Guid for price lookup; ToDictionary throws if two of the
            // customer's products share a Guid.
            var productDictionary = selectedCustomer.Products.ToDictionary(p => p.Guid);

            // All existing totals are zeroed and kept in this list; each total a line still
            // matches is taken out of the list, so only unused totals are left at the end.
            var removedTotals = new List<StockTransactionTotalData>(stockTransactionData.Totals);
            foreach (var t in removedTotals)
            {
                t.CrateQuantity = 0;
                t.Quantity = 0.0m;
                t.GradeTotalValue = 0;
            }
            foreach (var detail in AddedProducts)
            {
                ContactProductData contactProduct = null;
                if (detail.ContactProductGuid != null && productDictionary.ContainsKey(detail.ContactProductGuid.Value))
                {
                    contactProduct = productDictionary[detail.ContactProductGuid.Value];
                }

                // A total is keyed by product and contact product together, so one product under
                // two price entries gives two totals.
                var total = stockTransactionData.Totals.FirstOrDefault(t => t.ProductGuid == detail.ProductGuid && t.ContactProductGuid == detail.ContactProductGuid);
                if (total == null)
                {
                    total = new StockTransactionTotalData
                    {
                        ProductGuid = detail.ProductGuid,
                        ProductAuditGuid = detail.ProductAuditGuid,
                        StockTransactionGuid = stockTransactionData.Guid,
                        ProductCode = detail.ProductCode,
                        UnitValue = detail.UnitValue ?? 0,
                        UnitWeight = detail.UnitWeight ?? 0,
                        CrateSize = detail.CrateSize ?? 0,
                        ContactProductGuid = detail.ContactProductGuid,
                        GradeTotalValue = 0
                    };
                    stockTransactionData.Totals.Add(total);
                }
                else
                {
                    removedTotals.Remove(total);
                }
                // Grade prices are refreshed only when the line's contact product belongs to the
                // selected customer; otherwise the total keeps the prices it had.
                if (contactProduct != null)
                {
                    total.Grade1Price = contactProduct.Value ?? 0;
                    total.Grade2Price = contactProduct.Grade2Value ?? 0;
                    total.Grade3Price = contactProduct.Grade3Value ?? 0;
                }

                total.CrateQuantity += detail.CrateQuantity ?? 0;
                // The cast drops any fractional part of the line quantity before it is added to
                // the total.
                total.Quantity += (int)detail.Quantity;
                total.GradeTotalValue += detail.Value ?? 0;


                stockTransactionData.Weight += detail.Weight;
                stockTransactionData.Value += detail.Value;
                stockTransactionData.Details.Add(detail);
            }

            // Totals that no remaining line uses are dropped from the transaction; the same list
            // goes to Update.
            foreach (var t in removedTotals)
            {
                stockTransactionData.Totals.Remove(t);
            }

            // UnitValue becomes the average value per unit, for example GradeTotalValue 150 over
            // Quantity 60 gives 2.5. Totals with zero quantity keep their previous UnitValue.
            foreach (var t in stockTransactionData.Totals)
            {
                if (t.Quantity > 0)
                {
                    t.UnitValue = t.GradeTotalValue / t.Quantity;
                }
            }
            // A new transaction goes to Add, and an existing one to Update along with the removed
            // lines and totals. The view closes either way.
            if (transaction == null)
                Add?.Invoke(stockTransactionData);
            else
                Update?.Invoke(stockTransactionData, removedProducts, removedTotals);
            Close();
        }

        public void Cancel()
        {
            Close();
        }
        public bool CanDeleteTransaction
        {
            get
            {
                return transaction != null;
            }
            set
            {
            }
        }

        public void DeleteTransaction()
        {
            // Only an explicit No cancels; with YesNo buttons any other result is Yes.
            if (MessageBox.Show("Delete record?", "Delete", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }
            var t = transaction;
            if (t != null)
            {
                Delete?.Invoke(t);
            }
            Close();
        }

        public void AddCustomer()
        {
            Navigator.Go("Stock/AddContact/Start");
        }
        public Action<StockTransactionData> Add { get; set; }
        public Action<StockTransactionData, List<StockTransactionDetailData>, List<StockTransactionTotalData>> Update { get; set; }
        public Action<StockTransactionData> Delete { get; set; }
        /// <summary>
        /// An unknown Guid selects no customer, which leaves AllProducts holding only the catalog.
        /// </summary>
        public void SetSelectedCustomer(Guid customerGuid)
        {
            SelectedCustomer = Customers.FirstOrDefault(c => c.Guid == customerGuid);
        }

        /// <summary>
        /// Switching mode goes through Receipt: its setter refreshes Title and keeps Despatch as
        /// the inverse, while the Despatch setter does neither.
        /// </summary>
        public bool Receipt
        {
            get
            {
                return receipt;
            }
            set
            {
                if (value.Equals(receipt))
                {
                    return;
                }
                receipt = value;
                NotifyOfPropertyChange(()=>Receipt);
                NotifyOfPropertyChange(()=> Title);
                    Despatch = !Receipt;
            }
        }

        public bool Despatch
        {
            get
            {
                return despatch;
            }
            set
            {
                if (value.Equals(despatch))
                {
                    return;
                }
                despatch = value;
                NotifyOfPropertyChange(() => Despatch);
            }
        }

        /// <summary>
        /// Opens the form for a new record. Unlike Show(transaction, showValue), it also calls
        /// Show() to place the view in the shell's content panel.
        /// </summary>
        public void Show(bool receipt, bool showValue)
        {
            // A new record starts afresh: this single view model still holds the last one shown.
            transaction = null;
            AddedProducts.Clear();
            removedProducts.Clear();
            SelectedCustomer = null;
            Notes = null;
            Date = DateTime.Now.Date;
            PalletReference = "1";
            NotifyOfPropertyChange(() => Title);
            NotifyOfPropertyChange(() => CanDeleteTransaction);
            Receipt = receipt;
            // Set directly for the same reason as in the other Show: Receipt may already hold this
            // value and then skip updating Despatch.
            Despatch = !receipt;
            ShowPrice = showValue;

            Show();
        }

        public void SetReference(string reference)
        {
            Reference = reference;
        }

        public string PalletReference
        {
            get
            {
                return palletReference;
            }
            set
            {
                if (value == palletReference)
                {
                    return;
                }
                palletReference = value;
                NotifyOfPropertyChange(() => PalletReference);
            }
        }

        public decimal? UnitPrice
        {
            get
            {
                return unitPrice;
            }
            set
            {
                if (value == unitPrice)
                {
                    return;
                }
                unitPrice = value;
                NotifyOfPropertyChange(() => UnitPrice);
            }
        }

        

        public ContactProductData SelectedProduct
        {
            get
            {
                return selectedProduct;
            }
            set
            {
                if (Equals(value, selectedProduct))
                {
                    return;
                }
                selectedProduct = value;
                // The crate size comes from the contact product, or from its catalog product when
                // that is null. Setting it recalculates Count through SetCount.
                CrateSize = selectedProduct?.CrateSize ?? selectedProduct?.Product?.CrateQuantity;
                UnitPrice = selectedProduct?.Value;
                // ProductCode is a plain auto-property, so its change is raised by hand just
                // below.
                ProductCode = selectedProduct?.Reference;
                NotifyOfPropertyChange(()=>SelectedProduct);
                NotifyOfPropertyChange(()=>ProductCode);
                NotifyOfPropertyChange(()=>CanAddProduct);
                NotifyOfPropertyChange(()=>SelectedProductHasCrates);
                NotifyOfPropertyChange(()=>SelectedProductHasNotCrates);
            }
        }

        public string ProductCode { get; set; }


        public int? CrateQuantity
        {
            get
            {
                return crateQuantity;
            }
            set
            {
                if (value == crateQuantity)
                {
                    return;
                }
                crateQuantity = value;
                NotifyOfPropertyChange(() => CrateQuantity);
                SetCount();
            }
        }

        /// <summary>
        /// Count is loose units plus crates times crate size. For example, UnitCount 3,
        /// CrateQuantity 4 and CrateSize 12 give 51. If either crate field is null only the units
        /// count, and a total of 0 becomes null, which disables CanAddProduct.
        /// </summary>
        void SetCount()
        {
            var s = crateSize;
            var q = crateQuantity;
            var count = unitCount.GetValueOrDefault();
            if (s != null && q != null)
            {
                count += q.Value * s.Value;
            }
            Count = count == 0 ? null : (int?)count;
        }

        public int? CrateSize
        {
            get
            {
                return crateSize;
            }
            set
            {
                if (value == crateSize)
                {
                    return;
                }
                crateSize = value;
                NotifyOfPropertyChange(() => CrateSize);
                SetCount();
            }
        }
        public int? UnitCount
        {
            get
            {
                return unitCount;
            }
            set
            {
                if (value == unitCount)
                {
                    return;
                }
                unitCount = value;
                NotifyOfPropertyChange(() => UnitCount);
                SetCount();
            }
        }
        public int? Count
        {
            get
            {
                return count;
            }
            set
            {
                if (value == count)
                {
                    return;
                }
                count = value;
                NotifyOfPropertyChange(() => Count);
                NotifyOfPropertyChange(() => CanAddProduct);
            }
        }

        /// <summary>
        /// True when the effective crate size is above 1. Together with SelectedProductHasNotCrates
        /// (below 1, including missing), a size of exactly 1 makes both flags false.
        /// </summary>
        public bool SelectedProductHasCrates
        {
            get
            {
                if (SelectedProduct != null)
                {
                    return (selectedProduct?.CrateSize ?? selectedProduct?.Product?.CrateQuantity ?? 0) > 1;
                }
                return false;
            }
            set
            {
            }
        }
        public bool SelectedProductHasNotCrates
        {
            get
            {
                if (SelectedProduct != null)
                {
                    return (selectedProduct?.CrateSize ?? selectedProduct?.Product?.CrateQuantity ?? 0) < 1;
                }
                return false;
            }
            set
            {
            }
        }

        public bool CanAddProduct
        {
            get
            {
                // Needs a product and a positive Count; Count is null rather than 0 when nothing
                // was entered.
                return SelectedProduct != null && Count != null && Count > 0;
            }
            set
            {

            }
        }
        /// <summary>
        /// Builds a detail line from the current entry fields. SelectedProduct and its Product must
        /// be non-null because both are dereferenced.
        /// </summary>
        public void AddProduct()
        {
            var p = SelectedProduct;
            // A contact product with an empty Guid is stored with no ContactProductGuid, so
            // SaveTransaction will not look it up in the customer's prices.
            var detail = new StockTransactionDetailData
            {
                ProductGuid = p.Product.Guid,
                ProductName = p.ProductName,
                ProductAuditGuid = p.Product.ProductAuditGuid,
                ContactProductGuid = p.Guid == Guid.Empty ? (Guid?)null : p.Guid,
                Pallet = PalletReference,
                ProductCode = p.Reference,
                CrateQuantity = CrateQuantity,
                CrateSize = CrateSize,
                Quantity = Count ?? 0,
                UnitWeight = p.Product.Weight,
                UnitValue = UnitPrice ?? 0
            };
            AddedProducts.Add(detail);
            // Clearing the entry fields re-runs SetCount and leaves Count null, so CanAddProduct
            // turns false until a new entry is made.
            SelectedProduct = null;
            CrateQuantity = null;
            CrateSize = null;
            UnitCount = null;
            Count = null;
            // The next pallet reference is the number of distinct pallets plus one. For example,
            // lines on pallets "1", "1" and "2" give "3".
            PalletReference = (AddedProducts.Select(d => d.Pallet).Distinct().Count() + 1).ToString();
            
            NotifyOfPropertyChange(()=>CanSaveTransaction);
        }

        /// <summary>
        /// A line with an empty Guid was never saved, so it is only dropped from the list; saved
        /// lines are also recorded for Update.
        /// </summary>
        public void DeleteProduct(StockTransactionDetailData detail)
        {
            AddedProducts.Remove(detail);
            NotifyOfPropertyChange(()=>CanSaveTransaction);
            if (detail.Guid != Guid.Empty)
            {
                removedProducts.Add(detail);
            }
        }

        public void UpdateProduct(StockTransactionDetailData detail)
        {
            var vm = new UpdateStockTransactionDetailViewModel();
            // The dialog writes into the line, which raises no change notification, so the line
            // is put back in its place to be drawn again.
            vm.DidClose += (s, e) =>
            {
                var i = AddedProducts.IndexOf(detail);
                AddedProducts.RemoveAt(i);
                AddedProducts.Insert(i, detail);
            };
            // The dialog is given the selected customer's currency, or null when no customer is
            // chosen.
            vm.Show(detail, true, selectedCustomer?.Currency);
        }
    }
}
