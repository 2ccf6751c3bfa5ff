/*
 * Holds the stock take screen's state and turns it into a StockData for callbacks assigned from
 * outside. Show() clears the screen for a new take, and Show(StockData) fills it from an existing
 * take and enables deletion. The user picks a product and enters crates or a count, and AddProduct
 * appends a StockDetailData line to AddedProducts. Save copies date, time of day, notes and lines
 * into the stock and totals their weight. It then hands a new take to Add, or an edited take and
 * its removed lines to UpdateStock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using ValreTra.FarmManager.Controls;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Entities;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    public class StockTakeViewModel : ViewModelBase, IStockTakeView, IView
    {
        private string lastStockTakeInfo;
        private DateTime date;
        private int selectedTimeOfDay;
        private ProductData selectedProduct;
        private int? crateQuantity;
        private int? crateSize;
        private int? count;
        private decimal weight;
        private string notes;
        /// <summary>
        /// Null while a new take is entered, so Save builds a new StockData; when Show(StockData)
        /// sets it, Save updates that instance in place.
        /// </summary>
        private StockData stock; // Currently editing
        private bool canDelete;
        private bool busy;

        public StockTakeViewModel()
        {
            Products = new ObservableCollection<ProductData>();
            AddedProducts = new ObservableCollection<StockDetailData>();
            Date = DateTime.Now.Date;
            CanDelete = false;
        }

        public override string Title
        {
            get { return "Record Stock"; }
        }

        public override void Show()
        {
            // Each showing starts a new take afresh; Show(StockData) then loads one to edit.
            busy = false;
            stock = null;
            CanDelete = false;
            AddedProducts.Clear();
            Date = DateTime.Now.Date;
            SelectedTimeOfDay = 0;
            Notes = null;
            shell.ResetContentPanel(true);
            shell.ShowInContentPanel(this, true);
        }

        public void SetLastStockTakeInfo(string message)
        {
            LastStockTakeInfo = message;
        }

        /// <summary>
        /// Refills the existing collection rather than replacing it, so views bound to Products
        /// keep watching the same instance.
        /// </summary>
        public void SetProducts(List<ProductData> products)
        {
            Products.Clear();
            products.ForEach(Products.Add);
        }

        /// <summary>
        /// Receives each newly built take from Save; if no handler is assigned, the built take is
        /// simply dropped.
        /// </summary>
        public Action<StockData> Add { get; set; }

        /// <summary>
        /// StartOfDay true maps to time of day 0 and false to 1. The take's Details objects go into
        /// AddedProducts as they are, so Save can later tell which of them are still present.
        /// </summary>
        public void Show(StockData stock)
        {
            CanDelete = true;
            this.stock = stock;
            Date = stock.Date;
            SelectedTimeOfDay = stock.StartOfDay ? 0 : 1;
            Notes = stock.Notes;
            AddedProducts.Clear();
            foreach (var detail in stock.Details)
            {
                AddedProducts.Add(detail);
            }
        }

        public Action<StockData> DeleteStock { get; set; }

        public string LastStockTakeInfo
        {
            get { return lastStockTakeInfo; }
            set
            {
                if (value == lastStockTakeInfo) return;
                lastStockTakeInfo = value;
                NotifyOfPropertyChange(() => LastStockTakeInfo);
            }
        }

        public DateTime Date
        {
            get { return date; }
            set
            {
                if (value.Equals(date)) return;
                date = value;
                NotifyOfPropertyChange(() => Date);
            }
        }

        public int SelectedTimeOfDay
        {
            get { return selectedTimeOfDay; }
            set
            {
                if (value == selectedTimeOfDay) return;
                selectedTimeOfDay = value;
                NotifyOfPropertyChange(() => SelectedTimeOfDay);
            }
        }

        /// <summary>
        /// Time of day 0 counts as before picking, the start of the day; any other value, such as
        /// 1, counts as after.
        /// </summary>
        private bool BeforePicking
        {
            get { return SelectedTimeOfDay == 0; }
        }

        public string Notes
        {
            get { return notes; }
            set
            {
                if (value == notes) return;
                notes = value;
                NotifyOfPropertyChange(() => Notes);
            }
        }

        public string Weight { get; set; }

        public ObservableCollection<ProductData> Products { get; private set; }

        public ObservableCollection<StockDetailData> AddedProducts { get; private set; }

        public ProductData SelectedProduct
        {
            get
            {
                return selectedProduct;
            }

            set
            {
                if (Equals(value, selectedProduct)) return;
                selectedProduct = value;
                // A crated product fills CrateSize from its CrateQuantity, and the CrateSize
                // setter recomputes Count. No product, or one without crates, clears CrateSize and
                // so Count, leaving the count to be entered directly.
                if (selectedProduct != null && selectedProduct.HasCrate)
                {
                    CrateSize = selectedProduct.CrateQuantity;
                }
                else
                {
                    CrateSize = null;
                }
                // The three flags below have no fields of their own and read SelectedProduct, so
                // their bindings are refreshed here.
                NotifyOfPropertyChange(() => SelectedProduct);
                NotifyOfPropertyChange(() => CanAddProduct);
                NotifyOfPropertyChange(() => SelectedProductHasCrates);
                NotifyOfPropertyChange(() => SelectedProductHasNotCrates);
            }
        }

        public int? CrateQuantity
        {
            get
            {
                return crateQuantity;
            }

            set
            {
                if (value == crateQuantity) return;
                crateQuantity = value;
                NotifyOfPropertyChange(() => CrateQuantity);
                SetCount();
            }
        }

        /// <summary>
        /// Count is crates times crate size, so 4 crates of 6 give 24; if either value is null,
        /// Count becomes null, which turns CanAddProduct off.
        /// </summary>
        void SetCount()
        {
            if (crateSize.HasValue && crateQuantity.HasValue)
            {
                Count = crateQuantity.Value * crateSize.Value;
            }
            else
            {
                Count = null;
            }
        }

        public int? CrateSize
        {
            get
            {
                return crateSize;
            }

            set
            {
                if (value == crateSize) return;
                crateSize = value;
                NotifyOfPropertyChange(() => CrateSize);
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
                if (value == count) return;
                count = value;
                NotifyOfPropertyChange(() => Count);
                NotifyOfPropertyChange(() => CanAddProduct);
            }
        }

        public bool SelectedProductHasCrates
        {
            get
            {
                return SelectedProduct != null && SelectedProduct.HasCrate;
            }

            set { }
        }

        public bool SelectedProductHasNotCrates
        {
            get
            {
                return SelectedProduct != null && !SelectedProduct.HasCrate;
            }

            set
            {

            }
        }

        public bool CanAddProduct
        {
            get
            {
                // True only for a chosen product with a positive count; a count of 0 or null, such
                // as a crated product with no crate quantity yet, keeps adding off.
                return SelectedProduct != null && Count != null && Count > 0;
            }
            set
            {
                
            }
        }

        public bool CanDelete
        {
            get
            {
                return canDelete;
            }
            set
            {
                if (value == canDelete) return;
                canDelete = value;
                NotifyOfPropertyChange(() => CanDelete);
            }
        }

        public void Delete()
        {
            // CanDelete becomes true only through Show(StockData). The loaded take reaches
            // DeleteStock only if the user answers Yes and a handler is assigned.
            if (!CanDelete) return;
            if (MessageBox.Show("Delete this stock take?", "Delete", MessageBoxButton.YesNo) == MessageBoxResult.No) return;
            var delete = DeleteStock;
            if (delete != null)
            {
                if (stock != null)
                {
                    delete(stock);
                }
            }
        }

        public void AddProduct()
        {
            // Expects CanAddProduct to hold, since the product's fields and Count.Value are read
            // directly.
            var product = SelectedProduct;
            var detail = new StockDetailData();
            detail.ProductGuid = product.Guid;
            detail.ProductName = product.Name;
            detail.ProductAuditGuid = product.ProductAuditGuid;
            detail.CrateQuantity = CrateQuantity;
            detail.CrateSize = CrateSize;
            detail.Quantity = Count.Value;
            // Line weight is the product's per-unit weight times quantity, e.g. 2.5 × 24 = 60.
            detail.Weight = product.Weight * detail.Quantity;
            AddedProducts.Add(detail);
            // Clearing the product also clears CrateSize and Count through its setter; the lines
            // after it reset the remaining inputs for the next line.
            SelectedProduct = null;
            CrateQuantity = null;
            CrateSize = null;
            Count = null;
            NotifyOfPropertyChange(() => CanAddProduct);
        }

        public void DeleteProduct(StockDetailData detail)
        {
            // Remove leaves the list unchanged when the line is null or not in it.
            AddedProducts.Remove(detail);
        }

        public void Save()
        {
            // The busy flag is reset only when the screen is shown again, so each showing saves at
            // most once; further clicks are ignored.
            if (busy) return;
            busy = true;
            if (stock == null)
            {
                // New
                stock = new StockData();
                stock.Date = Date.Date;
                stock.StartOfDay = BeforePicking;
                stock.Notes = Notes;
                stock.CreatedDate = DateTime.Now;
                // Add added products
                foreach (var stockDetailData in AddedProducts)
                {
                    // The take's weight is the sum of its line weights, e.g. lines of 60 and 12.5
                    // add 72.5.
                    stock.Weight += stockDetailData.Weight;
                    stock.Details.Add(stockDetailData);
                }
                AddedProducts.Clear();
                var add = Add;
                if (add != null)
                {
                    add(stock);
                }
                stock = null;
            }
            else
            {
                // Edit, so update the stock take, then remove and add products.
                stock.Date = Date.Date;
                stock.StartOfDay = BeforePicking;
                stock.Notes = Notes;
                stock.UpdatedDate = DateTime.Now;
                // Copy of the old lines. Each line still in AddedProducts is taken out of it
                // below, so only the lines the user deleted remain to pass to UpdateStock.
                var toDelete = new List<StockDetailData>(stock.Details);
                stock.Details.Clear();
                // The weight is rebuilt from zero over the kept and newly added lines.
                stock.Weight = 0;
                foreach (var stockDetailData in AddedProducts)
                {
                    stock.Weight += stockDetailData.Weight;
                    stock.Details.Add(stockDetailData);
                    toDelete.Remove(stockDetailData);
                }
                AddedProducts.Clear();
                var update = UpdateStock;
                if (update != null)
                {
                    update(stock, toDelete);
                }
            }
        }

        /// <summary>
        /// Receives an edited take and the lines removed from it; lines added during the edit
        /// appear only in the take's Details.
        /// </summary>
        public Action<StockData, List<StockDetailData>> UpdateStock { get; set; }

        public void Cancel()
        {
            Close();
        }
    }
}
