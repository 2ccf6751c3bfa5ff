/*
 * Drives the settings view. Start shows the view, asks the dispatcher for the stored settings, and
 * fills the view when a setting comes back. The view's Save callback is wired after the view is
 * created and cleared before it is destroyed. Each save goes through the dispatcher, and its reply
 * is ignored.
 */
using FarmManager.Standard.Configuration.Entities;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Configuration.Views;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration.Controllers
{
	public class SettingController:Controller<ISettingView>
	{
		private readonly IRequestDispatcher dispatcher;

		public SettingController(IRequestDispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public void Start()
		{
			View.Show();
			this.dispatcher.Execute<GetConfigurationSettingsRequest, GetConfigurationSettingsResponse>(new GetConfigurationSettingsRequest(),(r, res, ex) =>
			{
				// The callback checks that a view is still assigned before using it. A null
				// response or null setting leaves the view as first shown.
				if (IsViewAssigned)
				{
					if (res?.Setting != null)
					{
						View.Show(res.Setting);
					}
				}
			});
		}

		protected override void AfterViewCreate()
		{
			base.AfterViewCreate();
			View.Save = Save;
		}

		private void Save(Setting obj)
		{
			dispatcher.Execute<SaveConfigurationSettingRequest, SaveConfigurationSettingResponse>(new SaveConfigurationSettingRequest{Setting = obj}, (r, res, ex) =>
			{ });
		}

		protected override void BeforeViewDestroy()
		{
			base.BeforeViewDestroy();
			View.Save = null;
		}
	}
}
