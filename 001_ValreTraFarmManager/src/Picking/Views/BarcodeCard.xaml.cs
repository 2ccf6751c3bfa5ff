using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for BarcodeCard.xaml
    /// </summary>
    public partial class BarcodeCard : UserControl
    {
        /// <summary>
        /// Loads the XAML layout: the farm's name, the picker's name and the QR code of QrText.
        /// </summary>
        public BarcodeCard()
        {
            InitializeComponent();
        }
    }
}
