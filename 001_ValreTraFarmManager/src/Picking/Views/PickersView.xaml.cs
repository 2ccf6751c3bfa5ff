/*
 * Code-behind for the pickers screen's WPF control, which only loads the visual tree its XAML
 * declares.
 */
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Models;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Printing;
using Microsoft.Win32;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Common;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Interaction logic for PickersView.xaml
    /// </summary>
    public partial class PickersView : UserControl
    {
        public PickersView()
        {
            // Loads the XAML; named elements from the markup stay null until this call returns.
            InitializeComponent();
        }
    }
}
