using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Packaging.Views
{
    /// <summary>
    /// Screen listing the packaging batches with stock remaining; a batch is added to the chosen
    /// packaging or edited through UpdatePackagingStockViewModel and saved through SaveStock.
    /// </summary>
    public class PackagingStockViewModel : ViewModelBase, IPackagingStockView
    {
        private ObservableCollection<PackagingData> packagings;
        private ObservableCollection<PackagingStockData> stock;
        private PackagingData selectedPackaging;
        private PackagingStockData selectedStock;

        public override void Show()
        {
            base.Show();
            shell.ShowInContentPanel(this, true);
        }

        public override string Title
        {
            get { return "Packaging Stock"; }
        }

        public event Action<PackagingStockData> SaveStock;

        /// <summary>
        /// Lists the packaging to add stock to and every batch the packaging carries.
        /// </summary>
        public void ShowStock(List<PackagingData> packaging)
        {
            this.Packagings = packaging.ToObservableCollection();
            this.Stock = packaging.SelectMany(p => p.Stock).ToObservableCollection();
        }

        public ObservableCollection<PackagingData> Packagings
        {
            get { return packagings; }
            private set
            {
                if (Equals(value, packagings)) return;
                packagings = value;
                NotifyOfPropertyChange(() => Packagings);
            }
        }

        public ObservableCollection<PackagingStockData> Stock
        {
            get { return stock; }
            private set
            {
                if (Equals(value, stock)) return;
                stock = value;
                NotifyOfPropertyChange(() => Stock);
            }
        }

        public PackagingData SelectedPackaging
        {
            get { return selectedPackaging; }
            set
            {
                if (Equals(value, selectedPackaging)) return;
                selectedPackaging = value;
                NotifyOfPropertyChange(() => SelectedPackaging);
                NotifyOfPropertyChange(() => CanAddStock);
            }
        }

        /// <summary>
        /// Choosing a batch opens it for editing; the selection is cleared shortly after so the
        /// same row can be chosen again.
        /// </summary>
        public PackagingStockData SelectedStock
        {
            get { return selectedStock; }
            set
            {
                if (Equals(value, selectedStock)) return;
                selectedStock = value;
                NotifyOfPropertyChange(() => SelectedStock);

                if (selectedStock != null)
                {
                    this.UpdateStock(selectedStock);

                    Task.Factory.StartNew(() => Thread.Sleep(600))
                        .ContinueWith(t => this.SelectedStock = null, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        /// <summary>
        /// Suppliers already named on the batches, offered when entering another.
        /// </summary>
        private List<string> Suppliers
        {
            get { return Stock.Select(s => s.Supplier).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().OrderBy(s => s).ToList(); }
        }

        public bool CanAddStock
        {
            get { return SelectedPackaging != null; }
            set { }
        }

        public void AddStock()
        {
            var packaging = SelectedPackaging;
            var vm = new UpdatePackagingStockViewModel();
            vm.ShowForAdd(packaging, s =>
                {
                    packaging.Stock.Add(s);
                    this.Stock.Add(s);
                    this.SaveStock?.Invoke(s);
                }, Suppliers);
        }

        public void UpdateStock(PackagingStockData batch)
        {
            var vm = new UpdatePackagingStockViewModel();
            vm.ShowForUpdate(batch.Packaging, batch, s =>
                {
                    // Replacing the row redraws it with the edited values.
                    var index = this.Stock.IndexOf(s);
                    if (index >= 0) this.Stock[index] = s;
                    this.SaveStock?.Invoke(s);
                }, Suppliers);
        }

        /// <summary>
        /// Opens the packaging types and their product links.
        /// </summary>
        public void ManagePackaging()
        {
            Navigator.Go("Packaging/Packaging/Start");
        }
    }
}
