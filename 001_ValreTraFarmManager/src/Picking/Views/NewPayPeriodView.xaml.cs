using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for NewPayPeriodView
    /// </summary>
    public partial class NewPayPeriodView : UserControl
    {
        /// <summary>
        /// Fills in the controls from the XAML; the buttons bind by name to the view model's Save
        /// and Close.
        /// </summary>
        public NewPayPeriodView()
        {
            InitializeComponent();
        }
    }
}
