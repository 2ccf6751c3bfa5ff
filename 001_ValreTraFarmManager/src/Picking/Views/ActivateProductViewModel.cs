/*
 * Shows a modal list of products and, once the user confirms, reports the chosen one through the
 * ActivateProduct event and closes. Show(list) only sets the bound list, while the parameterless
 * Show puts this view into the shell's modal area.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ValreTra.FarmManager.Picking.Data;
using Action = System.Action;

namespace ValreTra.FarmManager.Picking.Views
{
    public class ActivateProductViewModel : UI.ModalViewModelBase, IActivateProductView
    {
        private List<ProductData> products;

        public List<ProductData> Products 
        {
            get => products;
            set
            {
                products = value;
                NotifyOfPropertyChange(() => Products);
            }
        }

        /// <summary>
        /// The event fires only on a Yes answer; on No the modal stays open and nothing is raised.
        /// Close runs after the event's handlers have returned.
        /// </summary>
        public void Activate(ProductData product)
        {
			if (MessageBox.Show(Locale.Current.GetText("PRODUCT_ACTIVATE"),
				Locale.Current.GetText("PRODUCT_ACTIVATE_TITLE"),
				MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
                DoActivatePicker(product);
                Close();
            }
        }

        public override void Show()
        {
            base.Show();
            shell.ShowInModal(this);
        }

        public override void Close()
        {
            base.Close();
            shell.CloseModalView();
        }

        public void Show(List<ProductData> deactivatedProducts)
        {
            this.Products = deactivatedProducts;
        }

        public event Action<ProductData> ActivateProduct;

        private void DoActivatePicker(ProductData product)
        {
            ActivateProduct?.Invoke(product);
        }
    }
}
