/*
 * Modal editor for one stock entry of a packaging, run in either add or update mode. ShowForAdd or
 * ShowForUpdate loads the bound fields, stores the matching callback and opens the modal. After
 * the user edits those fields, Add builds a new PackagingStockData from them or Update writes them
 * back into the existing one. The callback receives the result before Close. Close shuts the modal
 * and drops both callbacks, so every show call must supply its own. Edits stay in this view model
 * until Add or Update, so Cancel leaves the given stock unchanged.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Packaging.Views
{
    public class UpdatePackagingStockViewModel : ModalViewModelBase
    {
        /// <summary>
        /// Only the callback for the current mode is set, and Close clears both.
        /// </summary>
        private Action<PackagingStockData> addAction;
        private Action<PackagingStockData> updateAction;
        private bool isAdd;
        private bool isUpdate;
        /// <summary>
        /// In update mode this is the caller's object, which Update edits in place; in add mode Add
        /// replaces it with a new one.
        /// </summary>
        private PackagingStockData stock;
        private string supplier;
        private string reference;
        private DateTime date;
        private int quantity;
        private int remainingQuantity;
        private List<string> suppliers;
        private decimal cost;
        private PackagingData packaging;
        private string packagingName;

        public void ShowForAdd(PackagingData packaging, Action<PackagingStockData> addAction, List<string> suppliers)
        {
            // IsAdd is set before Quantity so that the Quantity setter copies into
            // RemainingQuantity from the first assignment on.
            this.IsAdd = true;
            this.IsUpdate = false;

            this.addAction = addAction;

            this.Supplier = string.Empty;
            this.Reference = string.Empty;
            // New entries default to today's date with the time part dropped, and to zero quantity
            // and cost.
            this.Date = DateTime.Now.Date;
            this.Quantity = 0;
            this.RemainingQuantity = 0;
            this.Suppliers = suppliers;
            this.Cost = 0m;
            this.packaging = packaging;
            this.PackagingName = packaging.Description;

            shell.ShowInModal(this, true);
        }

        public void ShowForUpdate(PackagingData packaging, PackagingStockData stock, Action<PackagingStockData> updateAction,
            List<string> suppliers)
        {
            // Clearing IsAdd first stops the Quantity setter from overwriting the remaining
            // quantity, which is loaded separately just after.
            this.IsAdd = false;
            this.IsUpdate = true;
            this.stock = stock;
            this.updateAction = updateAction;

            this.Supplier = stock.Supplier;
            this.Reference = stock.Reference;
            this.Date = stock.Date;
            this.Quantity = stock.Quantity;
            this.RemainingQuantity = stock.QuantityRemaining;
            this.Suppliers = suppliers;
            this.Cost = stock.Cost;
            this.packaging = packaging;
            this.PackagingName = packaging.Description;

            shell.ShowInModal(this, true);
        }

        public string PackagingName
        {
            get { return packagingName; }
            set
            {
                if (value == packagingName) return;
                packagingName = value;
                NotifyOfPropertyChange(() => PackagingName);
            }
        }

        public List<string> Suppliers
        {
            get { return suppliers; }
            set
            {
                if (Equals(value, suppliers)) return;
                suppliers = value;
                NotifyOfPropertyChange(() => Suppliers);
            }
        }

        public string Supplier
        {
            get { return supplier; }
            set
            {
                if (value == supplier) return;
                supplier = value;
                NotifyOfPropertyChange(() => Supplier);
            }
        }

        public string Reference
        {
            get { return reference; }
            set
            {
                if (value == reference) return;
                reference = value;
                NotifyOfPropertyChange(() => Reference);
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

        public decimal Cost
        {
            get { return cost; }
            set
            {
                if (value == cost) return;
                cost = value;
                NotifyOfPropertyChange(() => Cost);
            }
        }

        public int Quantity
        {
            get { return quantity; }
            set
            {
                if (value == quantity) return;
                quantity = value;
                NotifyOfPropertyChange(() => Quantity);
                // In add mode the remaining amount follows the total, so typing 50 sets
                // RemainingQuantity to 50. In update mode the two are independent, so changing 50
                // to 60 leaves a remaining 20 at 20.
                if (IsAdd) RemainingQuantity = Quantity;
            }
        }

        public int RemainingQuantity
        {
            get { return remainingQuantity; }
            set
            {
                if (value == remainingQuantity) return;
                remainingQuantity = value;
                NotifyOfPropertyChange(() => RemainingQuantity);
            }
        }

        public bool IsAdd
        {
            get { return isAdd; }
            set
            {
                if (value.Equals(isAdd)) return;
                isAdd = value;
                NotifyOfPropertyChange(() => IsAdd);
            }
        }

        public void Add()
        {
            // A fresh object is built each time, with its packaging reference, packaging Guid and
            // farm Guid taken from the packaging given to ShowForAdd.
            this.stock = new PackagingStockData();
            this.stock.Packaging = this.packaging;
            this.stock.PackagingGuid = this.packaging.Guid;
            this.stock.FarmGuid = this.packaging.FarmGuid;
            this.stock.Supplier = this.Supplier;
            this.stock.Reference = this.Reference;
            this.stock.Date = this.Date;
            this.stock.Quantity = this.Quantity;
            this.stock.QuantityRemaining = this.RemainingQuantity;
            this.stock.Cost = this.Cost;

            // The callback runs before Close because Close sets addAction to null.
            this.addAction.Invoke(this.stock);

            this.Close();
        }

        public bool IsUpdate
        {
            get { return isUpdate; }
            set
            {
                if (value.Equals(isUpdate)) return;
                isUpdate = value;
                NotifyOfPropertyChange(() => IsUpdate);
            }
        }

        public void Update()
        {
            // Only the editable fields are copied back; the packaging and ids of the existing
            // stock stay as they were.
            this.stock.Supplier = this.Supplier;
            this.stock.Reference = this.Reference;
            this.stock.Date = this.Date;
            this.stock.Quantity = this.Quantity;
            this.stock.QuantityRemaining = this.RemainingQuantity;
            this.stock.Cost = this.Cost;

            this.updateAction.Invoke(this.stock);

            this.Close();
        }

        public void Cancel()
        {
            this.Close();
        }

        public override void Close()
        {
            // The base close runs first, then the shell's modal is closed, and only then are the
            // callbacks released.
            base.Close();

            shell.CloseModalView(true);

            this.addAction = null;
            this.updateAction = null;
        }
    }
}
