/*
 * Shows the home screen. On Start it loads all modules, keeps only the visible home-screen
 * modules, wraps each one as an IHomeAction and gives that list to the view before showing it,
 * keeping the loader's order.
 */
using System.Linq;
using ValreTra.FarmManager.UI;
using Shell = ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.Common.Modularity;

namespace ValreTra.FarmManager.Shell.Controllers
{
    public class HomeController : Controller<IHomeView>
    {
        private readonly IModuleLoader loader;

        public HomeController(IModuleLoader loader)
        {
            this.loader = loader;
        }

        private void GetHomeScreenModules()
        {
            // The first Cast cannot fail after the type test; the second widens ModuleHomeAction
            // to IHomeAction so the list matches View.Actions.
            var modules = this.loader.Load().Where(m => m is IHomeScreenModule)
                                   .Cast<IHomeScreenModule>().Where(m => m.Visible)
                                   .Select(m => new ModuleHomeAction(m))
                                   .Cast<IHomeAction>()
                                   .ToList();

            this.View.Actions = modules;
        }

        public void Start()
        {
            this.GetHomeScreenModules();

            this.View.Show();
        }
    }
}
