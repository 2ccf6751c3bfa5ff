/*
 * Code-behind for the bank holiday control. It only loads the XAML layout through
 * InitializeComponent and holds no logic of its own.
 */
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;
using System.Windows;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for BankHolidayView.xaml
    /// </summary>
    public partial class BankHolidayView : UserControl
    {
        public BankHolidayView()
        {
            InitializeComponent();
        }
    }
}
