using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for PayRecordView
    /// </summary>
    public partial class PayRecordView : UserControl
    {
        /// <summary>
        /// Fills in the controls from the XAML; the buttons bind by name to the view model's
        /// methods.
        /// </summary>
        public PayRecordView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A detail row's Delete button hands that detail to the view model.
        /// </summary>
        private void DeleteDetail(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is PayRecordDetailData detail)
                (DataContext as PayRecordViewModel)?.DeleteDetail(detail);
        }
    }
}
