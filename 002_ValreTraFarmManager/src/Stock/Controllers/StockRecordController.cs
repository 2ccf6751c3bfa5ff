/*
 * Declares a controller for IStockRecordView that adds no members to its Controller base.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Stock.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Controllers
{
    public class StockRecordController : Controller<IStockRecordView>
    {
    }
}
