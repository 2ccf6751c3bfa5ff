/*
 * Code-behind for the flush yield target view; its constructor only loads the XAML markup. The
 * control adds no behaviour of its own beyond what UserControl provides.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Shell.Data;
using ValreTra.FarmManager.UI;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for FlushYieldTargetView.xaml
    /// </summary>
    public partial class FlushYieldTargetView : UserControl
    {
        public FlushYieldTargetView()
        {
            InitializeComponent();
        }
    }
}
