using System.Windows;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for RaiseInvoiceView.xaml
    /// </summary>
    public partial class RaiseInvoiceView
    {
        /// <summary>
        /// Builds the raise invoice view from its markup.
        /// </summary>
        public RaiseInvoiceView()
        {
            InitializeComponent();
        }
    }
}
