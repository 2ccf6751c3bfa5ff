/*
 * Shows picking rates for a chosen date range and, with the right permission, per house. Start
 * wires the view's query callback, subscribes to time imports and shows the view. It then sends
 * three independent requests: the active houses, whether time is shown by default, and a password
 * level. Each query stores its range, eight-week flag and house selection so that a later
 * TimeImported event can rerun the same query when the imported date falls inside that range.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Infrastructure.Events;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class PickingRateController : AutoRefreshController<IPickingRateView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IPermissionsService permissionsService;
        /// <summary>
        /// Both bounds stay DateTime.MinValue until the first query, so before then only an import
        /// dated DateTime.MinValue would pass the range check.
        /// </summary>
        private DateTime fromDate = DateTime.MinValue;
        private DateTime toDate = DateTime.MinValue;
        private List<HouseData> selectedHouses;
        private bool load8Weeks;

        public PickingRateController(IRequestDispatcher dispatcher, IEventAggregator eventAggregator, IPermissionsService permissionsService)
            : base(eventAggregator)
        {
            this.dispatcher = dispatcher;
            this.permissionsService = permissionsService;
        }

        public void Start()
        {
            View.GetPickingRates = GetPickingRates;
            eventAggregator.Subscribe<TimeImported>(RefreshPickingRate, ThreadOption.UIThread);
            View.Show();

            // The house list is requested only when the per-house permission is granted; otherwise
            // the view never receives houses.
            if (permissionsService.IsAllowed("Picking/PickingRate/PerHouse", false))
            {
                dispatcher.Execute<GetHousesRequest, GetHousesResponse>(new GetHousesRequest() { ActiveOnly = true }, (req, res, ex) =>
                {
                    if (!IsViewAssigned || ex != null) return;

                    View.Show(res.Houses);
                });
            }

            dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("PickingRate.Time.ShownByDefault"), (req, res, ex) =>
            {
                // A failed request, a missing response or a blank value all fall back to "Y".
                var show = (ex == null && res != null) ? res.Value : null;
                if (string.IsNullOrWhiteSpace(show))
                    show = "Y";

                if (IsViewAssigned)
                    View.SetShowTimeByDefault(show);
            });

            dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("PickingRate.Value.Password"), (req, res, ex) =>
            {
                var level = ex == null ? res.Value : null;

                // A blank or missing level falls back to "1"; the level is passed to the view as
                // text.
                if (string.IsNullOrWhiteSpace(level))
                    level = "1";

                if (IsViewAssigned)
                    View.SetPasswordLevel(level);
            });
        }

        private void RefreshPickingRate(TimeImported i)
        {
            // Both bounds are inclusive, so an import dated exactly on the first or last day of
            // the stored range reloads it.
            if (IsViewAssigned && fromDate <= i.Date && toDate >= i.Date)
                GetPickingRates(fromDate, toDate, load8Weeks, selectedHouses);
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.GetPickingRates = null;
            // Removes the handler subscribed in Start, so imports after the view is gone no longer
            // reach RefreshPickingRate.
            eventAggregator.Unsubscribe<TimeImported>(RefreshPickingRate);
        }

        private void GetPickingRates(DateTime start, DateTime end, bool load8Weeks, List<HouseData> selectedHouses)
        {
            // The arguments are stored before the request goes out, so RefreshPickingRate repeats
            // exactly this query.
            fromDate = start;
            toDate = end;
            this.load8Weeks = load8Weeks;
            this.selectedHouses = selectedHouses;

            dispatcher.Execute<GetPickingRatesRequest, GetPickingRatesResponse>(new GetPickingRatesRequest(start, end, load8Weeks, selectedHouses), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null || res == null) return;
                View.Show(res.PickingRates);
            });
        }

        protected override void Refresh()
        {
            base.Refresh();
        }
    }
}
