/*
 * Drives the packaging list screen. An outside presenter supplies the packagings and products
 * through Display, the product types through SetupSystemProducts, and the save and delete
 * callbacks. The view model opens modal editors and passes their results to those callbacks.
 * Adding opens UpdatePackagingViewModel in add mode, appends the result to Packagings and then
 * saves it. Selecting a row opens the same editor in update mode and clears the selection shortly
 * afterwards. Product links are created through AddProductLinksViewModel, and removing a link
 * detaches it from its packaging's ProductLinks before the delete callback runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Packaging.Views
{
    public class PackagingViewModel : ViewModelBase, IPackagingView
    {
        private ObservableCollection<ProductData> products;
        private ObservableCollection<PackagingData> packagings;
        private List<ProductType> types;
        private PackagingData packaging;

        public override void Show()
        {
            base.Show();
            shell.ShowInContentPanel(this, true);
        }

        public override string Title
        {
            get { return "Packaging"; }
        }

        /// <summary>
        /// Outsiders can only set these callbacks, and each is invoked with ?. so it is skipped
        /// when unset; they carry the saving and deleting that this view model does not do itself.
        /// </summary>
        public Action<PackagingData> SavePackaging { private get; set; }
        public Action<PackagingProductLinkData> SavePackagingLink { private get; set; }
        public Action<PackagingProductLinkData> DeletePackagingLink { private get; set; }

        /// <summary>
        /// Replaces both bound collections wholesale, each raising its own change notification,
        /// rather than merging into the existing ones.
        /// </summary>
        public void Display(List<PackagingData> packaging, List<ProductData> products)
        {
            this.Products = products.ToObservableCollection();
            this.Packagings = packaging.ToObservableCollection();
        }

        public void SetupSystemProducts(List<ProductType> types)
        {
            // Kept for the editors opened by Add and Edit, so it should be set before either runs.
            this.types = types;
        }

        public ObservableCollection<ProductData> Products
        {
            get { return products; }
            private set
            {
                if (Equals(value, products)) return;
                products = value;
                NotifyOfPropertyChange(() => Products);
            }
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

        public void Add()
        {
            var vm = new UpdatePackagingViewModel();

            vm.ShowForAdd(types, p =>
                {
                    // The new packaging joins the list before the save callback runs, so it shows
                    // even when no SavePackaging is set.
                    this.Packagings.Add(p);
                    this.SavePackaging?.Invoke(p);
                });
        }

        public PackagingData SelectedPackaging
        {
            get { return packaging; }
            set
            {
                if (Equals(value, packaging)) return;
                packaging = value;
                NotifyOfPropertyChange(() => SelectedPackaging);

                // Opening the editor on selection makes a click on a row act as an edit command;
                // null skips it.
                if (packaging != null)
                    this.Edit(packaging);

                // After about 600 ms the selection is cleared on the synchronization context
                // captured here, so the same row can be clicked again. That reset re-enters this
                // setter with null and schedules one more reset, which stops at the equality
                // check. The setter therefore needs a current synchronization context when it is
                // called.
                Task.Factory.StartNew(() => Thread.Sleep(600))
                    .ContinueWith<PackagingData>(t =>
                        {
                            this.SelectedPackaging = null;
                            return null;
                        }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        public void Edit(PackagingData pkg)
        {
            var vm = new UpdatePackagingViewModel();

            // Unlike Add, the list is not touched because pkg is already in Packagings; only the
            // save callback runs.
            vm.ShowForUpdate(pkg, types, p =>
                {
                    this.SavePackaging?.Invoke(p);
                });
        }

        public void ChangeProducts(PackagingData pd)
        {
        }

        public void AddProduct(PackagingData pd)
        {
            var vm = new AddProductLinksViewModel();

            // The editor gets a copied list of the products and saves each link it produces
            // through SavePackagingLink.
            vm.Show(pd, this.products.ToList(), l => this.SavePackagingLink?.Invoke(l));
        }

        public void UpdateLink(PackagingProductLinkData link)
        {
            this.SavePackagingLink?.Invoke(link);
        }

        public void RemoveLink(PackagingProductLinkData link)
        {
            // The link is detached in memory first, then handed to the delete callback.
            link.Packaging.ProductLinks.Remove(link);
            DeletePackagingLink?.Invoke(link);
        }
    }
}
