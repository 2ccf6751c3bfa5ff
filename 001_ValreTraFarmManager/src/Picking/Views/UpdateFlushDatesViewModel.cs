using System;
using System.Collections.Generic;
using System.Windows;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    /// <summary>
    /// Modal that collects a growing house cycle and its picking days, and bounds the date range
    /// the view offers for moving harvest dates.
    /// </summary>
    public class UpdateFlushDatesViewModel : ModalViewModelBase, IUpdateFlushDatesView
    {
        private bool canSave;
        private HouseCycleData cycle;
        private List<Tuple<DateTime, int, decimal>> pickingdays;
        private DateTime minDate;
        private DateTime? maxDate;

        public void Show()
        {
            base.Show();
            
            shell.ShowInModal(this, true);
        }
        /// <summary>
        /// This overload only stores state and sets the bounds; it does not put the view in the
        /// modal shell.
        /// </summary>
        public void Show(HouseCycleData cycle, List<Tuple<DateTime, int, decimal>> pickingdays)
        {
            this.cycle = cycle;
            this.pickingdays = pickingdays;
            // Saving is only enabled when a caller has supplied the update callback, so it must be
            // assigned before this Show is called.
            CanSave = UpdateFlushStartDates != null;
            // A cycle with no fill date falls back to today's date, without time, as the earliest
            // selectable date.
            MinDate = cycle.FillDate ?? DateTime.Now.Date;
            // A null end date leaves the range open at the top.
            MaxDate = cycle.EndDate;
        }

        public Action<HouseCycleData, List<Tuple<int, DateTime>>> UpdateFlushStartDates { private get; set; }

        public bool CanSave
        {
            get { return canSave; }
            set
            {
                // Setting the same value raises no change notification.
                if (value.Equals(canSave)) return;
                canSave = value;
                NotifyOfPropertyChange(() => CanSave);
            }
        }

        public void AddFlush()
        {
            
        }

        public void Save()
        {
            foreach (var flush in pickingdays)
            {
                
            }
        }

        public void Cancel()
        {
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
}
