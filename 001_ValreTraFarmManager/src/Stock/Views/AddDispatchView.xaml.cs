using System.Windows.Controls;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for AddDispatchView.xaml
    /// </summary>
    public partial class AddDispatchView : UserControl
    {
        /// <summary>
        /// Code-behind for the dispatch entry view; Caliburn.Micro binds its named controls by
        /// convention.
        /// </summary>
        public AddDispatchView()
        {
            this.InitializeComponent();
        }
    }
}
