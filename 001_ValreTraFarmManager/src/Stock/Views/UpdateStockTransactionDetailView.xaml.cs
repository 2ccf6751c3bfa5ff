/*
 * Code-behind for the stock transaction detail editing view; its constructor only loads the
 * XAML-defined layout.
 */
using System.Windows.Controls;

namespace ValreTra.FarmManager.Stock.Views
{
  /// <summary>
  /// Interaction logic for UpdateStockTransactionDetailView.xaml
  /// </summary>
  public partial class UpdateStockTransactionDetailView : UserControl
  {
    public UpdateStockTransactionDetailView()
    {
      InitializeComponent();
    }
  }
}
