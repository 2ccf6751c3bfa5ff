/*
 * Drives the attendance screen by turning view events into dispatcher requests and pushing the
 * results back into the view. Start shows the view. When a setting asks for it, Start limits the
 * earliest selectable date to the day after the latest pay period, then sets the picker to the
 * last recorded date. The view's date, save and delete delegates are attached in AfterViewCreate
 * and detached in BeforeViewDestroy. A date change loads attendance, times and pickers, and the
 * first successful load also hands the view its lookup lists. Saves and deletes report only
 * failures, as a toast.
 */
using ValreTra.FarmManager.Attendance.Service;
using ValreTra.FarmManager.Attendance.Views;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;
using System;
using System.Linq;

namespace ValreTra.FarmManager.Attendance.Controllers
{
    public class AttendanceController : Controller<IAttendanceView>
    {
        private readonly IRequestDispatcher dispatcher;
        /// <summary>
        /// Stays true until the first successful LoadDateData response, so View.Setup gets the work
        /// types, attendance types and houses once per controller; a failed load leaves it true.
        /// </summary>
        private bool first = true;

        public AttendanceController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void Start()
        {
            this.View.Show();

            this.dispatcher.Execute<GetSettingRequest, GetSettingResponse>(
                new GetSettingRequest("LimitAttendanceToLastPayPeriod"),
                (req, res, ex) =>
                {
                    // The view may have gone since the request was sent. On error the method also
                    // stops here, so no last date is loaded.
                    if(!this.IsViewAssigned || ex != null)
                    {
                        return;
                    }
                    
                    // Only the exact value "Y" turns the limit on; any other value, including
                    // null, goes straight to loading the last date.
                    if(res.Value == "Y")
                    {
                        LoadPayPeriodsRequest ppdsReq = new LoadPayPeriodsRequest();
                        this.dispatcher.Execute<LoadPayPeriodsRequest, LoadPayPeriodsResponse>(
                            ppdsReq,
                            (pprdsReq, pprdsRes, pprdsex) =>
                            {
                                // When there are no pay periods or the request failed, no minimum
                                // is set, but the default date is still loaded.
                                if(!this.IsViewAssigned || pprdsex != null || pprdsRes.PayPeriods == null || pprdsRes.PayPeriods.Count == 0)
                                {
                                    this.LoadLastDate();
                                    return;
                                }
                                
                                // The latest end date across all periods, plus one day, becomes
                                // the first selectable day: a last period ending on day 14 allows
                                // day 15 onward.
                                this.View.SetMinDate(pprdsRes.PayPeriods.Max(p => p.EndDate).AddDays(1));
                                this.LoadLastDate();
                            });
                    }
                    else
                    {
                        this.LoadLastDate();
                    }
                });
        }

        private void LoadLastDate()
        {
            // Load the default date for the date picker as the last date recorded for any of the operations
            this.dispatcher.Execute<GetLastDateTimeRecordedRequest, GetLastDateTimeRecordedResponse>(
                new GetLastDateTimeRecordedRequest(),
                (req, res, ex) =>
                {
                    if(!this.IsViewAssigned || ex != null)
                    {
                        return;
                    }

                    View.SetDate(res.Date);
                });
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            // Each delegate routes a view action to a private method. BeforeViewDestroy sets the
            // same five back to null, so a destroyed view keeps no references into this
            // controller.
            this.View.ShowDate = this.LoadDateData;
            this.View.SaveTimeEntry = this.SaveTimeEntry;
            this.View.SaveAttendanceEntry = this.SaveAttendanceEntry;
            this.View.DeleteTimeEntry = this.DeleteTimeEntry;
            this.View.DeleteAttendanceEntry = this.DeleteAttendanceEntry;
        }

        private void DeleteAttendanceEntry(Data.Attendance attendance)
        {
            DeleteAttendanceRequest req = new DeleteAttendanceRequest(attendance);
            this.dispatcher.Execute<DeleteAttendanceRequest, DeleteAttendanceResponse>(
                req,
                (sreq, sres, ex) =>
                {
                    // Success gives no feedback and triggers no reload, so the view's current
                    // state is left as it is.
                    if (ex != null)
                        ServiceLocator.Current.GetInstance<IHud>().ShowToast("Attendance was not deleted");
                });
        }

        private void DeleteTimeEntry(Data.TimeData time)
        {
            DeleteTimeRequest req = new DeleteTimeRequest(time);
            this.dispatcher.Execute<DeleteTimeRequest, DeleteTimeResponse>(
                req,
                (sreq, sres, ex) =>
                {
                    if (ex != null)
                        ServiceLocator.Current.GetInstance<IHud>().ShowToast("Time entry was not deleted");
                });
        }

        private void SaveAttendanceEntry(Data.Attendance attendance)
        {
            SaveAttendanceRequest req = new SaveAttendanceRequest(attendance);
            this.dispatcher.Execute<SaveAttendanceRequest, SaveAttendanceResponse>(
                req,
                (sreq, sres, ex) =>
                {
                    if (ex != null)
                        ServiceLocator.Current.GetInstance<IHud>().ShowToast("Attendance was not saved");
                });
        }

        /// <summary>
        /// autoAddBreaks travels as SaveTimeRequest.DeductBreaks; when it is true the handler
        /// recomputes Breaks from the work type's breaks.
        /// </summary>
        private void SaveTimeEntry(Data.TimeData time, bool autoAddBreaks)
        {
            SaveTimeRequest req = new SaveTimeRequest(time, autoAddBreaks);
            this.dispatcher.Execute<SaveTimeRequest, SaveTimeResponse>(
                req,
                (sreq, sres, ex) =>
                {
                    if (ex != null)
                        ServiceLocator.Current.GetInstance<IHud>().ShowToast("Time entry was not saved");
                });
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            this.View.ShowDate = null;
            this.View.SaveTimeEntry = null;
            this.View.SaveAttendanceEntry = null;
            this.View.DeleteTimeEntry = null;
            this.View.DeleteAttendanceEntry = null;
        }

        private void LoadDateData(DateTime fromDate, DateTime toDate)
        {
            // The range chosen in the view is sent unchanged; the response carries both the lookup
            // lists and the rows for that range.
            this.dispatcher.Execute<LoadAttendanceRequest, LoadAttendanceResponse>(
                new LoadAttendanceRequest(fromDate, toDate),
                (req, res, ex) =>
                {
                    if(!this.IsViewAssigned || ex != null)
                    {
                        return;
                    }

                    if (first)
                    {
                        this.View.Setup(res.WorkTypes, res.AttendanceTypes, res.Houses, res.AllowShowHouses);
                        first = false;
                    }
                    
                    // Runs on every successful load, after Setup on the first one.
                    this.View.ShowAttendance(res.Attendance, res.Times, res.Pickers);
                });
        }
    }
}
