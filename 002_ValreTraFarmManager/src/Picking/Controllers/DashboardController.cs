/*
 * Drives a dashboard that shows picking data for one date and refreshes itself. Start first asks
 * for the dashboard date. That reply stores the date, puts it on the view, loads the records and,
 * for a real date, loads cycle performance. The currentDate field is shared state: date selection
 * in the view and each refresh go through LoadDateRecords, which updates it. Refresh then uses it
 * to decide whether to retry the date lookup or reload the current date. Attendance statistics are
 * removed from the data before display when the permission check fails.
 */
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class DashboardController : AutoRefreshController<IDashboardView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IPermissionsService permissionsService;
        /// <summary>
        /// DateTime.MinValue means no date is known yet. Refresh checks for this value to pick its
        /// path.
        /// </summary>
        private DateTime currentDate = DateTime.MinValue;

        public DashboardController(IRequestDispatcher dispatcher, IEventAggregator eventAggregator,
            IPermissionsService permissionsService) : base(eventAggregator)
        {
            this.dispatcher = dispatcher;
            this.permissionsService = permissionsService;
        }

        public void Start()
        {
            View.Show();
            View.Display();
            DetermineLastDate();
        }

        private void DetermineLastDate()
        {
            dispatcher.Execute(new GetDashboardDateRequest(), (req, res, ex) =>
            {
                // If the lookup fails, currentDate stays MinValue, so the next Refresh tries the
                // lookup again.
                if (ex != null || res == null) return;

                currentDate = res.Date;
                if (IsViewAssigned)
                {
                    View.SetDate(res.Date);

                    LoadDateRecords(res.Date);

                    // A MinValue date from the service still loads date records but skips cycle
                    // performance.
                    if (res.Date != DateTime.MinValue) LoadCycleInfo(res.Date);
                }
            });
        }

        private void LoadCycleInfo(DateTime date)
        {
            dispatcher.Execute(new GetCyclePerformanceRequest(date), (req, res, ex) =>
            {
                if (IsViewAssigned && ex == null)
                    View.SetCyclePerformanceData(res.Flushes, res.Total);
            });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            // DateSelected is assigned rather than subscribed with +=, so this replaces any
            // previous handler. It is cleared to null on destroy.
            View.DateSelected = LoadDateRecords;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.DateSelected = null;
        }

        private void LoadDateRecords(DateTime date)
        {
            // The date is recorded before the view check, so a later Refresh reloads the date last
            // asked for even if no view was there to show it.
            currentDate = date;
            if (!IsViewAssigned) return;

            dispatcher.Execute(new GetDashboardDataRequest(date), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null) return;

                // The stats are cleared on the response object itself before Display, so the view
                // never receives them without permission.
                if (!permissionsService.IsAllowed("Picking/Dashboard/Attendance", true))
                    res.Data.AttendanceStats = null;

                View.Display(res.Data);
            });
        }

        /// <summary>
        /// Example: if the first date lookup failed, currentDate is still MinValue and the lookup
        /// is retried. If the user picked a date earlier, that date's records are reloaded.
        /// </summary>
        protected override void Refresh()
        {
            if (currentDate == DateTime.MinValue)
            {
                DetermineLastDate();
            }
            else
            {
                LoadDateRecords(currentDate);
            }
        }
    }
}
