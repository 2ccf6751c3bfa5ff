/*
 * Code-behind for the despatch record view; it only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for DespatchRecordView.xaml
    /// </summary>
    public partial class DespatchRecordView : UserControl
    {
        public DespatchRecordView()
        {
            InitializeComponent();
        }
    }
}
