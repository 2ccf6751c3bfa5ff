/*
 * Shows picked totals for a date range. Show opens the view, looks up the most recent picked date,
 * and loads totals with that date as both the start and the end. Afterwards, the view asks for
 * other ranges through its GetPickedQuantities event, which is hooked in AfterViewCreate and
 * unhooked in BeforeViewDestroy. Each load stores the range and passes the totals' properties,
 * products and categories to the view.
 */
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using System;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
	public class PickedQuantitiesController : AutoRefreshController<IPickedQuantitiesView>
	{
		private readonly IRequestDispatcher dispatcher;

		private DateTime fromDate = DateTime.MinValue;
		private DateTime toDate = DateTime.MinValue;

		public PickedQuantitiesController(IRequestDispatcher dispatcher, IEventAggregator aggregator) : base(aggregator)
		{
			this.dispatcher = dispatcher;
		}

		protected override void AfterViewCreate()
		{
			base.AfterViewCreate();

			View.GetPickedQuantities += LoadDateRecords;
		}

		protected override void BeforeViewDestroy()
		{
			base.BeforeViewDestroy();

			View.GetPickedQuantities -= LoadDateRecords;
		}

		private void LoadDateRecords(DateTime startDate, DateTime endDate)
		{
			fromDate = startDate;
			toDate = endDate;
			// Only the date parts are sent, so a range from 14:30 on one day to 09:00 on another
			// covers the whole days.
			dispatcher.Execute<GetPickedTotalsRequest, GetPickedTotalsResponse>(new GetPickedTotalsRequest(startDate.Date, endDate.Date), (req, res, ex) =>
			{
				if (!IsViewAssigned || res == null)
				{
					return;
				}
				View.Show(res.Properties, res.Products, res.Categories);
			});
		}

		public void Show()
		{
			((IView)View).Show();

			dispatcher.Execute<GetLastDatePickedRequest, GetLastDatePickedResponse>(new GetLastDatePickedRequest(), (req, res, ex) =>
			{
				// On an error or an empty response, the view stays open with no dates set.
				if (ex != null || res == null)
				{
					return;
				}

				fromDate = res.Date;
				toDate = res.Date;

				if (IsViewAssigned)
				{
					View.SetDates(res.Date, res.Date);
					LoadDateRecords(res.Date, res.Date);
				}
			});
		}

		protected override void Refresh()
		{
			base.Refresh();
		}
	}
}
