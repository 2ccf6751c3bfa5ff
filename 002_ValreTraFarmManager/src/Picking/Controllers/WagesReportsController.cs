/*
 * Drives the wages reports view for reference period and pay period reports, each in summary or
 * timesheet form. The public Show methods set loadDetails and open the view with a list of
 * periods. When the user picks a period, the view's callback loads that period and shows it with
 * loadDetails and the report text fetched from settings at construction. A failed load closes the
 * view.
 */
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Shell.Service;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class WagesReportsController : Controller<IWagesReportsView>
    {
        private readonly IRequestDispatcher dispatcher;
        /// <summary>
        /// Set by the public Show methods and read when a period is chosen, so the summary or
        /// timesheet choice carries through to the report.
        /// </summary>
        private bool loadDetails;
        /// <summary>
        /// Filled asynchronously from the ReferencePeriodReportText setting. It stays null if the
        /// response is null or has not arrived when a report is shown.
        /// </summary>
        private string additionalText;

        public WagesReportsController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("ReferencePeriodReportText"), (r,res,ex)=> 
            {
                if(res != null)
                    additionalText = res.Value;
            });
        }

        public void ShowReferencePeriodSummary()
        {
            loadDetails = false;
            LoadReferencePeriods();
        }

        public void ShowReferencePeriodTimesheets()
        {
            loadDetails = true;
            LoadReferencePeriods();
        }

        public void ShowPayPeriodSummary()
        {
            loadDetails = false;
            LoadPayPeriods();
        }

        public void ShowPayPeriodTimesheets()
        {
            loadDetails = true;
            LoadPayPeriods();
        }

        private void LoadReferencePeriods()
        {
            View.Show();
            dispatcher.Execute<LoadReferencePeriodsRequest, LoadReferencePeriodsResponse>(new LoadReferencePeriodsRequest(), (req, res, ex) =>
            {
                // A destroyed view gets nothing. A failed request closes the still-open view
                // instead of showing it without periods.
                if (!IsViewAssigned || ex != null)
                {
                    if (IsViewAssigned)
                        View.Close();

                    return;
                }
                View.Show(res.ReferencePeriods);
            });
        }

        private void LoadPayPeriods()
        {
            View.Show();
            dispatcher.Execute<LoadPayPeriodsRequest, LoadPayPeriodsResponse>(new LoadPayPeriodsRequest(), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                {
                    if (IsViewAssigned)
                        View.Close();
                    return;
                }
                View.Show(res.PayPeriods);
            });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            // The callbacks are assigned rather than added, so the view holds only this
            // controller's handlers. BeforeViewDestroy clears them again.
            View.ReferencePeriodSelected = LoadReferencePeriod;
            View.PayPeriodSelected = LoadPayPeriod;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            View.ReferencePeriodSelected = null;
            View.PayPeriodSelected = null;
        }

        private void LoadPayPeriod(PayPeriodData payPeriod)
        {
            dispatcher.Execute<LoadPayPeriodRequest, LoadPayPeriodResponse>(new LoadPayPeriodRequest(payPeriod), (req, res, ex) =>
            {
                if (IsViewAssigned && ex == null)
                    View.Show(res.Records, loadDetails, additionalText);
                else
                {
                    if (IsViewAssigned)
                        View.Close();
                }
            });
        }

        private void LoadReferencePeriod(int period)
        {
            // loadDetails is sent with the request and is also used when showing the result.
            dispatcher.Execute<LoadReferencePeriodOverviewRequest, LoadReferencePeriodOverviewResponse>(new LoadReferencePeriodOverviewRequest(period, loadDetails), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                {
                    if (IsViewAssigned)
                        View.Close();
                    return;
                }
                View.Show(res.Details, loadDetails, additionalText);
            });
        }
    }
}
