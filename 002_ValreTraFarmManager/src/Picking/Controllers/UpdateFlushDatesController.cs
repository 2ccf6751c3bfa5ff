/*
 * Edits the flush start dates of one house cycle. Start shows the view and loads the cycle with
 * its current dates. The view calls back through UpdateFlushStartDates with the edited list, which
 * is sent as a single update.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class UpdateFlushDatesController : Controller<IUpdateFlushDatesView>
    {
        private readonly IRequestDispatcher dispatcher;

        public UpdateFlushDatesController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void Start(Guid cycleGuid)
        {
            View.Show();

            dispatcher.Execute<GetCycleFlushDatesRequest, GetCycleFlushDatesResponse>(new GetCycleFlushDatesRequest(cycleGuid), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                    return;

                View.Show(res.Cycle, res.Dates);
            });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            View.UpdateFlushStartDates = UpdateFlushDates;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.UpdateFlushStartDates = null;
        }

        private void UpdateFlushDates(HouseCycleData cycle, List<Tuple<int, DateTime>> flushStartDates)
        {
            // The view is closed before the update is sent, so it does not wait for the reply, and
            // the reply is not checked.
            View.Close();

            // The cycle supplies the house, cycle and farm identifiers, and each pair in the list
            // is sent as given.
            dispatcher.Execute<UpdateFlushDateRequest, UpdateFlushDateResponse>(new UpdateFlushDateRequest
            {
                FlushDates = flushStartDates,
                HouseGuid = cycle.HouseGuid,
                HouseCycleGuid = cycle.Guid,
                FarmGuid = cycle.FarmGuid
            }, (req, res, ex) =>
            {
            });
        }
    }
}
