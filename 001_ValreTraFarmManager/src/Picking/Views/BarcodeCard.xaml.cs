using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for BarcodeCard.xaml
    /// </summary>
    public partial class BarcodeCard : UserControl
    {
        /// <summary>
        /// Loads the XAML layout, which declares only an empty grid.
        /// </summary>
        public BarcodeCard()
        {
            InitializeComponent();
        }
    }
}
