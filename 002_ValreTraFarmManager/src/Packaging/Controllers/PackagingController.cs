using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Packaging.Service;
using ValreTra.FarmManager.Packaging.Views;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Packaging.Controllers
{
  /// <summary>
  /// Lists packaging with its product links and the container types, and saves the packaging and
  /// links the view adds, changes or removes, showing the stored packaging again after each.
  /// </summary>
  public class PackagingController : UI.Controller<IPackagingView>
  {
    private readonly IRequestDispatcher dispatcher;

    public PackagingController(IRequestDispatcher dispatcher)
    {
      this.dispatcher = dispatcher;
    }

    public void Start()
    {
      View.Show();

      dispatcher.Execute(new GetProductTypesRequest(ProductTypeType.Container), (req, res, ex) =>
      {
        if (!IsViewAssigned || ex != null)
          return;
        View.SetupSystemProducts(res.ProductTypes);
      });

      Load();
    }

    private void Load()
    {
      dispatcher.Execute(new GetPackagingRequest(), (req, res, ex) =>
      {
        if (!IsViewAssigned || ex != null)
          return;
        View.Display(res.Packaging, res.Products);
      });
    }

    protected override void AfterViewCreate()
    {
      base.AfterViewCreate();
      View.SavePackaging = SavePackaging;
      View.SavePackagingLink = SavePackagingLink;
      View.DeletePackagingLink = DeletePackagingLink;
    }

    protected override void BeforeViewDestroy()
    {
      base.BeforeViewDestroy();
      View.SavePackaging = null;
      View.SavePackagingLink = null;
      View.DeletePackagingLink = null;
    }

    private void SavePackaging(PackagingData packaging)
    {
      dispatcher.Execute(new SavePackagingRequest(packaging), (req, res, ex) => Load());
    }

    private void SavePackagingLink(PackagingProductLinkData link)
    {
      dispatcher.Execute(new SavePackagingLinkRequest(link), (req, res, ex) => Load());
    }

    private void DeletePackagingLink(PackagingProductLinkData link)
    {
      dispatcher.Execute(new DeletePackagingLinkRequest(link), (req, res, ex) => Load());
    }
  }
}
