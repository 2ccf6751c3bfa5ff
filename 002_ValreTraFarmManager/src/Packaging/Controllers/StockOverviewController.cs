/*
 * Controller for the stock overview view. Start displays the view, and the dispatcher passed in is
 * kept in a field.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Packaging.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Packaging.Controllers
{
	public class StockOverviewController : Controller<IStockOverviewView>
	{
		private readonly IRequestDispatcher dispatcher;

		public StockOverviewController(IRequestDispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public void Start()
		{
			View.Show();
		}
	}
}
