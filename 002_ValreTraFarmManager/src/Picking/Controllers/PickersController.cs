/*
 * Lists active pickers together with their work types. Start shows the view, loads the pickers and
 * reads the UseBarcodes setting, which decides whether the view offers barcode printing. A
 * PickerActivated event from the aggregator reloads the list. The view's ReactivatePicker action
 * navigates to the screen for activating pickers. The event handlers are attached in
 * AfterViewCreate and detached in BeforeViewDestroy. This order keeps a destroyed view from
 * receiving reloads.
 */
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Shell.Service;
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
	public class PickersController : Controller<IPickersView>
	{
		private readonly IRequestDispatcher dispatcher;
		private readonly IEventAggregator eventAggregator;

		public PickersController(IRequestDispatcher dispatcher, IEventAggregator eventAggregator)
		{
			this.dispatcher = dispatcher;
			this.eventAggregator = eventAggregator;
		}

		public void Start()
		{
			View.Show();
			LoadPickers();
			LoadUseBarcodes();
		}

		private void LoadUseBarcodes()
		{
			dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("UseBarcodes"), (req, res, ex) =>
			{
				if (!IsViewAssigned || ex != null)
				{
					return;
				}
				// Only the exact value "Y" turns barcode printing on.
				View.ShowPrintBarcodes = res.Value == "Y";
			});
		}

		/// <summary>
		/// Static because it only navigates and uses no controller state.
		/// </summary>
		private static void ShowDeactivatedPickers()
		{
			UI.Navigator.Go("Picking/ActivatePicker/Start");
		}

		protected override void AfterViewCreate()
		{
			base.AfterViewCreate();

			View.ReactivatePicker += ShowDeactivatedPickers;
			eventAggregator.Subscribe<PickerActivated>(PickerActivated);
		}

		protected override void BeforeViewDestroy()
		{
			base.BeforeViewDestroy();

			View.ReactivatePicker -= ShowDeactivatedPickers;
			eventAggregator.Unsubscribe<PickerActivated>(PickerActivated);
		}

		private void PickerActivated(PickerActivated args)
		{
			// After a picker is activated, the list is reloaded from the dispatcher.
			LoadPickers();
		}

		private void LoadPickers()
		{
			// Only active pickers are requested; the work types come in the same response.
			dispatcher.Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest { ActiveOnly = true }, (req, res, ex) =>
			{
				if (ex != null || res == null)
				{
					return;
				}
				SetPickers(res.Pickers, res.WorkTypes);
			});
		}

		private void SetPickers(List<PickerData> pickers, List<WorkTypeData> worktypes)
		{
			// Responses can arrive after the view has closed, so they are dropped then.
			if (!IsViewAssigned)
			{
				return;
			}
			View.ShowPickers(pickers, worktypes);
		}
	}
}
