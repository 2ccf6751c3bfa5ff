/*
 * Prepares the timesheet screen and serves its loads. Start shows the view with work types, the
 * sign box and breaks flags, and any configuration setting. AfterViewCreate points the view's Load
 * delegate at Load, which fetches timesheets for a date range and work type and passes them to the
 * view. BeforeViewDestroy sets the delegate back to null.
 */
using System;
using ValreTra.FarmManager.Attendance.Service;
using ValreTra.FarmManager.Attendance.Views;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Properties;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance.Controllers
{
    public class TimesheetController : Controller<ITimesheetView>
    {
        private readonly IRequestDispatcher dispatcher;

        public TimesheetController([NotNull]IRequestDispatcher dispatcher)
        {
            // Rejects a missing dispatcher at construction, so later requests never run on a null
            // dispatcher.
            if (dispatcher == null) { throw new ArgumentNullException("dispatcher"); }
            this.dispatcher = dispatcher;
        }

        public void Start()
        {
            // Loads configuration, work types and the two display flags one after another; the
            // view is shown only when the work types and both flags return a response.
            dispatcher.Execute(new GetConfigurationSettingsRequest(),
                (configReq, configRes, configEx) =>
                {
                    // configEx is ignored: a failed configuration request does not stop the chain.
                    dispatcher.Execute(new GetWorkTypesRequest(),
                        (req, res, ex) =>
                        {
                            if (res != null)
                            {
                                var workTypes = res.WorkTypes;
                                dispatcher.Execute(new GetSettingRequest("Timesheet.ShowSignBox"),
                                    (reqs, ress, exs) =>
                                    {
                                        if (ress != null)
                                        {
                                            // Only the exact string "Y" turns the flag on. "y",
                                            // "Yes" or a null value all give false.
                                            var showSignBox = ress.Value == "Y";
                                            dispatcher.Execute(new GetSettingRequest("Timesheet.ShowBreaks"),
                                                (req2, res2, ex2) =>
                                                {
                                                    if (res2 != null)
                                                    {
                                                        var showBreaks = res2.Value == "Y";
                                                        // Without configuration settings the view is shown
                                                        // with none, which only turns e-mail off.
                                                        View.Show(workTypes, showSignBox, showBreaks, configRes != null ? configRes.Setting : null);
                                                    }
                                                });
                                        }
                                    });
                            }
                        });
                });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            // Assignment rather than +=, so any earlier Load handler is replaced and only this one
            // is attached.
            View.Load = Load;
        }

        private void Load(DateTime fromDate, DateTime toDate, WorkTypeData worktype)
        {
            dispatcher.Execute(new GetTimesheetsRequest { FromDate = fromDate, ToDate = toDate, WorkType = worktype },
                (req, res, ex) =>
                {
                    // A failed request or a destroyed view makes the call do nothing.
                    if (ex != null || !IsViewAssigned) { return; }
                    View.Show(res.Timesheets);
                });
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            // Clearing the delegate stops the view from calling back into this controller once it
            // is destroyed.
            View.Load = null;
        }
    }
}
