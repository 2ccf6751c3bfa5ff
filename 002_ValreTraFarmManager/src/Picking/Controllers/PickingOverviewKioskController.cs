/*
 * Shows a kiosk overview of picking records per house for one date, starting from the last date on
 * which anything was picked. Start shows the view and asks the service for that last picked date.
 * The reply either hands a new date to the view or, if the date is unchanged, loads that date's
 * records. The view fetches records for a date through the Load callback, and the periodic Refresh
 * repeats the last-date lookup once the stored date is no longer today.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Infrastructure.Events;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class PickingOverviewKioskController : AutoRefreshController<IPickingOverviewKioskView>
    {
        private readonly IRequestDispatcher dispatcher;
        /// <summary>
        /// Starts as the default DateTime value, which never equals today, so the first Refresh
        /// always repeats the last-date lookup.
        /// </summary>
        private DateTime date = new DateTime();

        public PickingOverviewKioskController(IEventAggregator eventAggregator, IRequestDispatcher dispatcher) : base(eventAggregator)
        {
            this.dispatcher = dispatcher;
        }

        public void Start()
        {
            View.Show();
            DetermineLastPickedDate();
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            View.Load = LoadDateRecords;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.Load = null;
        }

        protected override void Refresh()
        {
            base.Refresh();

            if (date.Date != DateTime.Now.Date)
                DetermineLastPickedDate();
        }

        private void DetermineLastPickedDate()
        {
            dispatcher.Execute<GetLastDatePickedRequest, GetLastDatePickedResponse>(new GetLastDatePickedRequest(), (req, res, ex) =>
            {
                if (ex != null)
                    return;
                // This comparison includes the time of day, unlike the date-only check in Refresh;
                // this branch passes the date to the view and loads no records itself.
                if (date != res.Date)
                {
                    date = res.Date;
                    if (IsViewAssigned)
                        View.SetDate(res.Date);
                }
                else
                {
                    LoadDateRecords(res.Date);
                }
            });
        }

        private void LoadDateRecords(DateTime dateTime)
        {
            date = dateTime;
            // The stored date keeps any time of day, but the request uses only its date part.
            dispatcher.Execute<GetPickingOverviewKioskDataRequest, GetPickingOverviewKioskDataResponse>(new GetPickingOverviewKioskDataRequest(dateTime.Date), (req, res, ex) =>
            {
                if (ex != null)
                    return;

                if (!IsViewAssigned)
                    return;

                View.Show(res.Houses);
            });
        }
    }
}
