/*
 * Lets the user review and edit the start day of each flush in a house cycle. Show(cycle,
 * pickingdays) builds one FlushStart per flush number from the picking days, sets the date bounds
 * from the cycle, and enables saving only if UpdateFlushStartDates is already assigned, so that
 * action must be set before Show. AddFlush appends the next flush number. Save hands the cycle and
 * the (flush, date) pairs to that action and does not close the modal itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    public class UpdateFlushDatesViewModel : ModalViewModelBase, IUpdateFlushDatesView
    {
        private bool canSave;
        private HouseCycleData cycle;
        /// <summary>
        /// Item1 is the day and Item2 the flush number; Item3 is not read here.
        /// </summary>
        private List<Tuple<DateTime, int, decimal>> pickingdays;
        private DateTime minDate;
        private DateTime? maxDate;

        /// <summary>
        /// Runs the base show and then places this view model in the shell as a modal.
        /// </summary>
        public void Show()
        {
            base.Show();
            
            shell.ShowInModal(this, true);
        }
        public void Show(HouseCycleData cycle, List<Tuple<DateTime, int, decimal>> pickingdays)
        {
            this.cycle = cycle;
            this.pickingdays = pickingdays;
            // Each flush starts on its first picking day.
            FlushStarts.Clear();
            // For example, days 3 and 5 in flush 1 and day 9 in flush 2 give flush 1 from day 3
            // and flush 2 from day 9, listed in flush order.
            foreach (var flush in pickingdays.GroupBy(d => d.Item2).OrderBy(g => g.Key))
            {
                FlushStarts.Add(new FlushStart { Flush = flush.Key, StartDate = flush.Min(d => d.Item1) });
            }
            CanSave = UpdateFlushStartDates != null;
            // Falls back to today when the cycle has no fill date. MaxDate is passed through as
            // given, null included.
            MinDate = cycle.FillDate ?? DateTime.Now.Date;
            MaxDate = cycle.EndDate;
        }

        /// <summary>
        /// Only outside code can set this; the getter is private. Save calls it only when it is
        /// non-null.
        /// </summary>
        public Action<HouseCycleData, List<Tuple<int, DateTime>>> UpdateFlushStartDates { private get; set; }

        public bool CanSave
        {
            get { return canSave; }
            set
            {
                if (value.Equals(canSave)) return;
                canSave = value;
                NotifyOfPropertyChange(() => CanSave);
            }
        }

        /// <summary>
        /// The flush numbers with the day each starts on, as the user edits them.
        /// </summary>
        public ObservableCollection<FlushStart> FlushStarts { get; } = new ObservableCollection<FlushStart>();

        public void AddFlush()
        {
            var last = FlushStarts.LastOrDefault();
            // The new flush is numbered one past the last and starts the day after it. For
            // example, if the last flush is 3 and starts on day 10, the new one is flush 4 on day
            // 11. An empty list gives flush 1 starting on MinDate.
            FlushStarts.Add(new FlushStart { Flush = (last?.Flush ?? 0) + 1, StartDate = last?.StartDate.AddDays(1) ?? MinDate });
        }

        public void Save()
        {
            // Time of day is stripped, so only the date is passed on.
            var flushStartDates = FlushStarts.Select(f => Tuple.Create(f.Flush, f.StartDate.Date)).ToList();
            UpdateFlushStartDates?.Invoke(cycle, flushStartDates);
        }

        public void Cancel()
        {
            // Closes the modal without calling the save action.
            shell.CloseModalView(true);
        }

        /// <summary>
        /// The controller closes the dialog after a save; the base alone only closes screens held
        /// by a navigation controller.
        /// </summary>
        public override void Close()
        {
            base.Close();
            shell.CloseModalView(true);
        }

        public DateTime MinDate
        {
            get { return minDate; }
            set
            {
                if (value.Equals(minDate)) return;
                minDate = value;
                NotifyOfPropertyChange(() => MinDate);
            }
        }

        public DateTime? MaxDate
        {
            get { return maxDate; }
            set
            {
                if (value.Equals(maxDate)) return;
                maxDate = value;
                NotifyOfPropertyChange(() => MaxDate);
            }
        }
    }

    /// <summary>
    /// One flush and the day it starts on.
    /// </summary>
    public class FlushStart
    {
        public int Flush { get; set; }
        public DateTime StartDate { get; set; }
    }
}
