/*
 * Shows reference periods either as a summary or with timesheets; both entry points share one flow
 * through Start with a details flag. Start shows the view and loads the list of periods. When the
 * view reports a selected period, LoadReferencePeriod fetches that period's details.
 */
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class ReferencePeriodReportsController : Controller<IReferencePeriodReportsView>
    {
        private readonly IRequestDispatcher dispatcher;

        public ReferencePeriodReportsController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void ShowSummary()
        {
            Start(false);
        }

        public void ShowTimesheets()
        {
            Start(true);
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            View.ReferencePeriodSelected = LoadReferencePeriod;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.ReferencePeriodSelected = null;
        }

        private void Start(bool details)
        {
            View.Show();

            dispatcher.Execute<LoadReferencePeriodsRequest, LoadReferencePeriodsResponse>(new LoadReferencePeriodsRequest(), (req, res, ex) =>
            {
                // On failure the view is closed rather than left empty. The inner check covers a
                // reply that arrives after the view is gone, when there is nothing to close.
                if (!IsViewAssigned || ex != null)
                {
                    if (IsViewAssigned)
                        View.Close();
                    return;
                }

                View.Show(res.ReferencePeriods, details);
            });
        }

        private void LoadReferencePeriod(int period)
        {
            // The period number comes straight from the view, and the same close-on-failure rule
            // applies.
            dispatcher.Execute<LoadReferencePeriodRequest, LoadReferencePeriodResponse>(new LoadReferencePeriodRequest(period), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                {
                    if (IsViewAssigned)
                        View.Close();
                    return;
                }

                View.Show(res.Details);
            });
        }
    }
}
