/*
 * Drives the clock on/off view. When the view is created, it attaches the view's three event
 * handlers, subscribes to Picker and WorkType changes and loads the active pickers and work types.
 * Clock-on, clock-off and status events each become one dispatcher request. BeforeViewDestroy
 * undoes both the handlers and the two subscriptions held in the Guid fields.
 */
using System;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Attendance.Service;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Sync;
using ValreTra.FarmManager.Attendance.Views;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance.Controllers
{
    public class RecordTimeController : Controller<IRecordTimeView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IChangeObserver observer;
        /// <summary>
        /// Token from observer.Subscribe, kept so BeforeViewDestroy can pass it to Unsubscribe.
        /// </summary>
        private Guid pickerSubscription;
        private Guid workTypeSubscription;

        public RecordTimeController(IRequestDispatcher dispatcher, IChangeObserver observer)
        {
            this.dispatcher = dispatcher;
            this.observer = observer;
        }

        public void Start()
        {
            View.Show();
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            View.ClockOn += ViewClockOn;
            View.ClockOff += ViewClockOff;
            View.GetStatus += ViewGetStatus;

            // Both kinds of change run the same reload, because one GetPickersRequest response
            // carries both the pickers and the work types.
            pickerSubscription = observer.Subscribe("Picker", GetPickers);
            workTypeSubscription = observer.Subscribe("WorkType", GetPickers);
            // Initial load, so the view fills without waiting for a change notification.
            GetPickers();
        }

        private void GetPickers()
        {
            dispatcher.Execute(new GetPickersRequest{ ActiveOnly = true },
                (req, res, ex) =>
                {
                    // With no response or no picker list, the view keeps whatever it showed
                    // before.
                    if (!IsViewAssigned || res == null || res.Pickers == null) { return; }

                    View.Show(res.Pickers, res.WorkTypes);
                });
        }

        /// <summary>
        /// Status lookup for the picker and time the view passes in.
        /// </summary>
        private void ViewGetStatus(PickerData arg1, DateTime arg2)
        {
            dispatcher.Execute(new ClockOnStatusRequest { Picker = arg1, Time = arg2 },
            (req, res, ex) =>
            {
                if (!IsViewAssigned || res == null) { return; }

                // Uses the picker captured from the event, so the status is tied to the picker
                // that was asked about.
                View.SetStatus(arg1, res.Time);
            });
        }

        private void ViewClockOff(PickerData arg1, DateTime arg2, WorkTypeData workType)
        {
            // The chosen work type is not passed on; only picker and time are sent.
            dispatcher.Execute(new ClockOffRequest { Picker = arg1, Time = arg2 },
            (req, res, ex) =>
            {
                if (ex != null) { ServiceLocator.Current.GetInstance<IHud>().ShowToast("Not clocked off"); }
            });
        }

        /// <summary>
        /// As with clock-off, the work type argument is not put on the request.
        /// </summary>
        private void ViewClockOn(PickerData arg1, DateTime arg2, WorkTypeData workType)
        {
            dispatcher.Execute(new ClockOnRequest { Picker = arg1, Time = arg2 },
            (req, res, ex) =>
            {
                // A failed clock-on is told, since the view has already moved on to the next picker.
                if (ex != null) { ServiceLocator.Current.GetInstance<IHud>().ShowToast("Not clocked on"); }
            });
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            View.ClockOn -= ViewClockOn;
            View.ClockOff -= ViewClockOff;
            View.GetStatus -= ViewGetStatus;

            // Releases both subscriptions, so changes made after the view is gone no longer start
            // a picker reload.
            observer.Unsubscribe(workTypeSubscription);
            observer.Unsubscribe(pickerSubscription);
        }    
    }
}
