/*
 * Code-behind for the transaction query view; its button copies every grid row to the clipboard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace ValreTra.FarmManager.Stock.Views
{
    /// <summary>
    /// Interaction logic for StockTransactionQueryView.xaml
    /// </summary>
    public partial class StockTransactionQueryView : UserControl
    {
        public StockTransactionQueryView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {   
            // All rows are selected first because the grid's Copy command copies the current
            // selection.
            Grid.SelectAll();
            var command = Telerik.Windows.Controls.RadGridViewCommands.Copy as RoutedUICommand;
            command.Execute(null, Grid);
        }
    }
}
