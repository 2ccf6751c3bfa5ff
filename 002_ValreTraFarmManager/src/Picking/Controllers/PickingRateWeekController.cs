/*
 * Shows picking rates for one week, where the day the week starts on is a stored setting. Start
 * reads that setting and shows the view with that day. The view reports a chosen start date
 * through DateSelected, which loads that week's rates. It reports a new starting day through
 * DayOfWeekChanged, which writes the day back to the setting. The last chosen date is kept so
 * Refresh can reload it.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Infrastructure.Events;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class PickingRateWeekController : AutoRefreshController<IPickingRateWeekView>
    {
        private readonly IRequestDispatcher dispatcher;
        private DateTime fromDate = DateTime.MinValue;

        public PickingRateWeekController(IRequestDispatcher dispatcher, IEventAggregator aggregator) : base(aggregator)
        {
            this.dispatcher = dispatcher;
        }

        public void Start()
        {
            dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("PickingRateDayOfWeek"), (req, res, ex) =>
            {
                // Missing, empty or unparsable values fall back to Monday; Enum.TryParse also
                // accepts numbers, so "3" would give Wednesday.
                if (res == null || string.IsNullOrEmpty(res.Value) || !Enum.TryParse(res.Value, out DayOfWeek dow))
                    dow = DayOfWeek.Monday;

                View.Show(dow);
            });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            View.DateSelected += LoadDateData;
            View.DayOfWeekChanged += DayOfWeekChanged;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.DateSelected -= LoadDateData;
            View.DayOfWeekChanged -= DayOfWeekChanged;
        }

        private void DayOfWeekChanged(DayOfWeek dow)
        {
            // Stored as the enum name, the same form Start parses back; the reply is not used.
            dispatcher.Execute<UpdateSettingRequest, UpdateSettingResponse>(new UpdateSettingRequest("PickingRateDayOfWeek", dow.ToString()), (req, res, ex) =>
            {
            });
        }

        private void LoadDateData(DateTime fromDate)
        {
            this.fromDate = fromDate;

            dispatcher.Execute<GetPickingRateForWeekRequest, GetPickingRateForWeekResponse>(new GetPickingRateForWeekRequest(fromDate), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null) return;

                View.Display(res.PickingRates);
            });
        }

        protected override void Refresh()
        {
            base.Refresh();

            // DateTime.MinValue marks that no date has been chosen yet, so nothing reloads until
            // the view reports one.
            if (fromDate != DateTime.MinValue)
                LoadDateData(fromDate);
        }
    }
}
