/*
 * Connects a settings view to a request dispatcher: when the view raises SaveSettings, the
 * settings are sent as a save request, and a failed save shows a toast. The handler is attached
 * after the view is created and detached before it is destroyed.
 */
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.UI;
using Shell = ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Shell.Service;

namespace ValreTra.FarmManager.Shell.Controllers
{
    public class SettingsController : Controller<ISettingsView>
    {
        private readonly IRequestDispatcher dispatcher;

        public SettingsController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void Show()
        {
            this.View.Show();
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            this.View.SaveSettings += this.SaveSettings;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            // Removing the handler matches the subscription in AfterViewCreate, so the destroyed
            // view's event no longer calls this controller.
            this.View.SaveSettings -= this.SaveSettings;
        }

        private void SaveSettings(Entites.Settings settings)
        {
            var request = new SaveSettingsRequest(settings);

            dispatcher.Execute<SaveSettingsRequest, SaveSettingsReponse>(request, (req, res, ex) =>
            {
                // Only an error gets feedback; a successful response is ignored.
                if (ex != null)
                    ServiceLocator.Current.GetInstance<IHud>().ShowToast("Settings were not saved");
            });
        }
    }
}
