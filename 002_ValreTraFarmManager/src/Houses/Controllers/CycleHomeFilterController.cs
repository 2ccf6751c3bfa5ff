/*
 * Shows the cycle filter view, then requests filter statistics and passes them to the view's
 * Setup. After a failed request, or if the view is released first, the view gets no statistics.
 */
using System;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Houses.Views;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Controllers
{
    public class CycleHomeFilterController : Controller<ICycleHomeFilterView>
    {
        private readonly IRequestDispatcher dispatcher;

        public CycleHomeFilterController(IRequestDispatcher dispatcher)
        {
            // A null dispatcher is rejected at construction rather than at the first request.
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            this.dispatcher = dispatcher;
        }

        public void Start()
        {
            View.Show();
            dispatcher.Execute<GetCycleFilterStatsRequest, GetCycleFilterStatsResponse>(new GetCycleFilterStatsRequest(), (req, res, ex) =>
                                                                                                   {
                                                                                                       if (!IsViewAssigned || ex != null)
                                                                                                           return;

                                                                                                       View.Setup(res.FilterStats);
                                                                                                   });
        }
    }
}
