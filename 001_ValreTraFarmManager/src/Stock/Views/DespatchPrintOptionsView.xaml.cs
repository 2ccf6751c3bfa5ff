/*
 * Code-behind for the despatch print options view; it only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for DespatchPrintOptionsView.xaml
    /// </summary>
    public partial class DespatchPrintOptionsView : UserControl
    {
        public DespatchPrintOptionsView()
        {
            InitializeComponent();
        }
    }
}
