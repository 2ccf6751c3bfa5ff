/*
 * Dialog that creates the next pay period, proposing dates that follow the previous period and
 * keeping the from and to dates the configured number of days apart. Save builds a PayPeriodData,
 * numbering it within or after the current reference period. It sends a GeneratePayPeriodRequest
 * through the dispatcher, reports the new period to the caller's callback only on success, and
 * closes the dialog in either case.
 */
using System;
using System.Globalization;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    public class NewPayPeriodViewModel : ModalViewModelBase
    {
        private readonly int lastPeriod;
        private readonly int lastPeriodSequence;
        private readonly Action<PayPeriodData> newPayPeriodCallback;
        private readonly IRequestDispatcher dispatcher;
        /// <summary>
        /// Holds the requested length minus one, because both end dates count: a 7-day period
        /// starting on the 1st ends on the 7th.
        /// </summary>
        private int duration;
       
        private bool isNewReferencePeriod;

        private bool canSave;
        private DateTime fromDate;
        private DateTime toDate;

        private bool canClose;

        public DateTime FromDate
        {
            get { return fromDate; }
            set
            {
                // Setting FromDate moves ToDate, whose setter sets FromDate again to the same day;
                // that value equals the stored date, so the check stops the loop. Any time of day
                // is dropped.
                if (value != fromDate)
                {
                    fromDate = value.Date;
                    NotifyOfPropertyChange("FromDate");
                    ToDate = fromDate.AddDays(duration);
                }
            }
        }

        public DateTime ToDate
        {
            get { return toDate; }
            set
            {
                if (value != toDate)
                {
                    toDate = value.Date;
                    NotifyOfPropertyChange("ToDate");
                    // Moving ToDate shifts FromDate backwards so the duration stays the same.
                    FromDate = toDate.AddDays(-duration);
                }
            }
        }

        /// <summary>
        /// Neither this nor NotPreviousPayPeriod raises a change notification.
        /// </summary>
        public bool PreviousPayPeriod { get; set; }

        public bool NotPreviousPayPeriod
        {
            get { return !PreviousPayPeriod; }
            set { PreviousPayPeriod = !value; }
        }

        public bool IsNewReferencePeriod
        {
            get { return isNewReferencePeriod; }
            set
            {
                isNewReferencePeriod = value;
                NotifyOfPropertyChange("IsNewReferencePeriod");
            }
        }

        public NewPayPeriodViewModel(PayPeriodData lastPayPeriod, Action<PayPeriodData> newPayPeriodCallback, IRequestDispatcher dispatcher, int duration)
        {
            this.newPayPeriodCallback = newPayPeriodCallback;
            this.dispatcher = dispatcher;

            this.duration = duration - 1;

            CanSave = true;
            CanClose = true;

            // With a previous period, the new one starts the day after it ends. A new reference
            // period begins after sequence 4, so with 4-period reference periods the fifth pay
            // period becomes sequence 1 of the next one.
            PreviousPayPeriod = lastPayPeriod != null;

            if (lastPayPeriod != null)
            {
                FromDate = lastPayPeriod.EndDate.AddDays(1);
                IsNewReferencePeriod = lastPayPeriod.ReferencePeriodSequence == 4;

                lastPeriod = lastPayPeriod.ReferencePeriod;
                lastPeriodSequence = lastPayPeriod.ReferencePeriodSequence;
            }
            else
            {
                // Without a previous period, the dates are counted back from today, and lastPeriod
                // stays 0, so Save produces reference period 1, sequence 1.
                ToDate = DateTime.Now.Date;
                IsNewReferencePeriod = true;
            }
        }

        public override void Close()
        {
            base.Close();
            // Closing also removes this dialog from the shell's modal host.
            this.shell.CloseModalView(true);
        }

        public bool CanClose
        {
            get { return this.canClose; }
            set
            {
                if (value == this.canClose)
                    return;

                this.canClose = value;
                NotifyOfPropertyChange(() => this.CanClose);
            }
        }


        public bool CanSave
        {
            get { return this.canSave; }
            set
            {
                if (value == this.canSave)
                    return;
                this.canSave = value;
                NotifyOfPropertyChange(() => this.CanSave);
            }
        }
        public void Save()
        {
            // The guard, together with CanSave being set to false below, stops a second click from
            // sending another request while the first is still running.
            if (!this.CanSave)
                return;

            this.CanSave = false;
            this.CanClose = false;
            
            var newPP = new PayPeriodData();

            newPP.ReferencePeriod = IsNewReferencePeriod ? lastPeriod + 1 : lastPeriod;
            newPP.ReferencePeriodSequence = isNewReferencePeriod ? 1 : lastPeriodSequence + 1;
            newPP.StartDate = FromDate.Date;
            newPP.EndDate = ToDate.Date;
            newPP.Year = FromDate.Year;

            var gcal = new GregorianCalendar();
            // Week numbering uses Sunday as the first day of the week, and week 1 is the first
            // week with at least four days in the year.
            newPP.Week = 
                gcal.GetWeekOfYear(
                FromDate.Date, 
                CalendarWeekRule.FirstFourDayWeek, 
                DayOfWeek.Sunday);

            this.dispatcher.Execute<GeneratePayPeriodRequest, GeneratePayPeriodResponse>(new GeneratePayPeriodRequest(newPP), (req, res, ex) =>
            {
                if (ex == null)
                    this.newPayPeriodCallback(newPP);

                // The dialog closes after both success and failure, so CanSave and CanClose are
                // not reset here.
                this.Close();
            });
        }
    }
}
