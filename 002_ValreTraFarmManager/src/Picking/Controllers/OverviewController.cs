/*
 * Drives a picking overview screen that shows picked quantities for one date. Start shows the
 * view, reads two permissions, then reads two stored settings in a chain: the value flag first,
 * then the product view option. After both are read, DetermineLastDate asks for the most recent
 * picked date and loads that date's records. The view's DateSelected callback and Refresh both go
 * through LoadDateRecords. That method saves any changed option or value flag as a setting before
 * it requests the quantities.
 */
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.Shell.Service;
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
	public class OverviewController : AutoRefreshController<IOverviewView>
	{
		private readonly IRequestDispatcher dispatcher;
		private readonly IPermissionsService service;

		/// <summary>
		/// Product grouping used for the quantities request; it starts as Punnets and falls back to
		/// Punnets whenever no valid stored setting exists.
		/// </summary>
		private ProductViewOption viewOption;
		private bool showValue;
		private bool canShowValue;
		private bool showCollectorTotal;
		/// <summary>
		/// MinValue means no date has been resolved yet, which makes Refresh look up the last
		/// picked date instead of reloading.
		/// </summary>
		private DateTime currentDate = DateTime.MinValue;

		public OverviewController(IRequestDispatcher dispatcher, IEventAggregator aggregator, IPermissionsService service)
			: base(aggregator)
		{
			this.dispatcher = dispatcher;
			this.service = service;

			viewOption = ProductViewOptions.Punnets;
			showValue = false;
			canShowValue = false;
		}

		public void Start()
		{
			((IView)View).Show();
			View.Display();

			View.DateSelected = LoadDateRecords;

			// Permission gates whether values may be loaded at all, independently of the user's
			// stored showValue choice.
			canShowValue = service.IsAllowed("Picking/Overview/ShowValue", false);
			View.CanShowValue = canShowValue;

			showCollectorTotal = service.IsAllowed("Picking/Overview/ShowCollector", true);

			dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("PickingOverviewViewValue"), (valReq, valRes, valEex) =>
			{
				// A missing response or setting gives null, which is not "Y", so showValue becomes
				// false.
				showValue = string.Equals("Y", valRes?.Value);
				// Nested so the option is read only after the value flag is set, and
				// DetermineLastDate then sees both settings.
				dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("PickingOverviewViewOption"), (req, res, ex) =>
				{
					if (res?.Value != null)
					{
						viewOption = ProductViewOptions.Parse(res.Value);
					}

					if (viewOption == null)
					{
						viewOption = ProductViewOptions.Punnets;
					}
					DetermineLastDate();
				});
			});
		}

		private void DetermineLastDate()
		{
			dispatcher.Execute<GetLastDatePickedRequest, GetLastDatePickedResponse>(new GetLastDatePickedRequest(), (req, res, ex) =>
			{
				// With no response, currentDate stays MinValue, so the next Refresh tries again.
				if (res == null)
				{
					return;
				}
				currentDate = res.Date;
				if (IsViewAssigned)
				{
					View.SetDate(res.Date, viewOption, showValue);
					LoadDateRecords(res.Date, viewOption, showValue);
				}
			});
		}

		protected override void BeforeViewDestroy()
		{
			base.BeforeViewDestroy();

			View.DateSelected = null;
		}

		private void LoadDateRecords(DateTime date, ProductViewOption viewOption, bool includeValue)
		{
			currentDate = date;
			// The static Equals compares by value and tolerates nulls on either side, so the
			// setting is written only when the option actually changed.
			if (!Equals(viewOption, this.viewOption))
			{
				this.viewOption = viewOption;
				if (viewOption == null)
				{
					viewOption = ProductViewOptions.Punnets;
				}
				dispatcher.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("PickingOverviewViewOption", viewOption.Ref), (req, res, ex) => { });
			}

			// The stored setting is written only on a change; for example, switching includeValue
			// from false to true saves "Y" once.
			if (includeValue != showValue)
			{
				showValue = includeValue;
				dispatcher.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("PickingOverviewViewValue", showValue ? "Y" : "N"), (req, res, ex) => { });
			}

			if (!IsViewAssigned)
			{
				return;
			}

			// LoadValue needs both permission and the user's choice; with canShowValue false and
			// includeValue true, values are not loaded, though "Y" is still saved.
			dispatcher.Execute<GetPickedQuantitiesRequest, GetPickedQuantitiesResponse>(new GetPickedQuantitiesRequest { Date = date, ViewOption = viewOption, LoadValue = canShowValue && includeValue, LoadCollectorTotal = showCollectorTotal }, (req, res, ex) =>
			{
				// The response can arrive after the view has closed, so the view is checked again
				// before it is used.
				if (!IsViewAssigned || res?.Data == null)
				{
					return;
				}
				View.Show(res.Data);
			});
		}

		protected override void Refresh()
		{
			if (currentDate == DateTime.MinValue)
			{
				DetermineLastDate();
				return;
			}
			LoadDateRecords(currentDate, viewOption, showValue);
		}
	}
}
