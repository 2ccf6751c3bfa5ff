/*
 * A modal dialog that links a product to a packaging item with a numeric factor. Show must run
 * first: it stores the packaging and the callback, lists only products not yet linked, and opens
 * the modal. Add builds the link, records it on both the packaging and the product, passes it to
 * the callback and closes. Close clears the callback, so CanAdd stays false until the next Show.
 */
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Packaging.Views
{
    /// <summary>
    /// Interaction logic for AddProductLinksView.xaml
    /// </summary>
    public partial class AddProductLinksView : UserControl
    {
        public AddProductLinksView()
        {
            InitializeComponent();
        }
    }

    public class AddProductLinksViewModel : ModalViewModelBase
    {
        private PackagingData packaging;
        private ProductData selectedProduct;
        private List<ProductData> products;
        private Action<PackagingProductLinkData> addedAction;

        public void Show(PackagingData pkg, IEnumerable<ProductData> products, Action<PackagingProductLinkData> addedAction)
        {
            this.packaging = pkg;
            this.addedAction = addedAction;
            // Products already linked to this packaging are left out, so a product cannot be
            // linked twice from this list; Factor starts at 1 on every Show.
            this.Products = products.Where(p => pkg.ProductLinks.All(prd => prd.ProductGuid != p.Guid)).ToList();
            this.Factor = 1;
            this.shell.ShowInModal(this, true);
        }

        public double Factor { get; set; }

        public List<ProductData> Products
        {
            get
            {
                return this.products;
            }
            set
            {
                if (Equals(value, this.products)) return;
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
                if (Equals(value, this.selectedProduct)) return;
                this.selectedProduct = value;
                this.NotifyOfPropertyChange(() => this.SelectedProduct);
                // CanAdd depends on the selection, so its change is raised here too.
                this.NotifyOfPropertyChange(() => this.CanAdd);
            }
        }

        public bool CanAdd
        {
            get
            {
                return this.addedAction != null && this.SelectedProduct != null;
            }
            set { }
        }

        /// <summary>
        /// Needs a prior Show and a selected product, and checks neither. Convert.ToDecimal throws
        /// if Factor is outside the decimal range. The link is attached to both sides before the
        /// callback sees it.
        /// </summary>
        public void Add()
        {
            var link = new PackagingProductLinkData();
            link.ProductGuid = this.selectedProduct.Guid;
            link.Product = this.selectedProduct;
            link.PackagingGuid = this.packaging.Guid;
            link.Packaging = this.packaging;
            link.Factor = Convert.ToDecimal(this.Factor);
            this.packaging.ProductLinks.Add(link);
            this.selectedProduct.PackagingLinks.Add(link);
            this.addedAction(link);

            this.Close();
        }

        public void Cancel()
        {
            this.Close();
        }

        public override void Close()
        {
            base.Close();
            this.shell.CloseModalView(true);
            // With the callback cleared, CanAdd reads false.
            this.addedAction = null;
        }
    }
}
