/*
 * Stock overview screen model whose only behaviour is placing itself in the shell's content panel
 * when shown.
 */
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Packaging.Views
{
    public class StockOverviewViewModel : ViewModelBase, IStockOverviewView
    {
        public StockOverviewViewModel()
        {
        }

        public override void Show()
        {
            base.Show();
            shell.ShowInContentPanel(this, true);
        }
    }
}
