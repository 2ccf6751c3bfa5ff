/*
 * Shows the packaging stock view, fetches the current stock for it, and forwards the view's save
 * requests to the dispatcher. The save handler is subscribed to the view's SaveStock event after
 * the view is created and unsubscribed before it is destroyed, so those two steps must stay
 * paired.
 */
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Packaging.Service;
using ValreTra.FarmManager.Packaging.Views;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Packaging.Controllers
{
  public class PackagingStockController : UI.Controller<IPackagingStockView>
  {
    private readonly IRequestDispatcher dispatcher;

    public PackagingStockController(IRequestDispatcher dispatcher)
    {
      this.dispatcher = dispatcher;
    }

    public void Start()
    {
      View.Show();

      dispatcher.Execute(new GetPackagingStockRequest(), (req, res, ex) =>
      {
        // A failed request does not reach ShowStock.
        if (ex != null || !IsViewAssigned)
          return;
        View.ShowStock(res.Packaging);
      });
    }

    protected override void AfterViewCreate()
    {
      base.AfterViewCreate();
      // Unlike assignment, += adds to any handlers already on the event, so only the matching -=
      // in BeforeViewDestroy detaches this one.
      View.SaveStock += SaveStock;
    }

    protected override void BeforeViewDestroy()
    {
      base.BeforeViewDestroy();
      View.SaveStock -= SaveStock;
    }

    private void SaveStock(PackagingStockData obj)
    {
      dispatcher.Execute(new SavePackagingStockRequest(obj), (req, res, ex) =>
      {

      });
    }
  }
}
