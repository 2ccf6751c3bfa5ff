using System.Windows.Controls;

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
    }
}
