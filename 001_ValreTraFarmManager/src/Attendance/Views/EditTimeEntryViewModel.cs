/*
 * Edits the start, end, breaks and house of one time appointment in a modal and passes the updated
 * appointment back through a callback. Show copies the entry's values into bindable properties,
 * and CanSave is re-checked whenever start, end or breaks change. Save writes the values back into
 * the same TimeEntry object before invoking the callback with the AutoAddBreaks flag. Close clears
 * the callback so a closed dialog cannot save again.
 */
namespace ValreTra.FarmManager.Attendance.Views
{
    using Caliburn.Micro;
    using ValreTra.FarmManager.Houses.Data;
    using ValreTra.FarmManager.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;


    internal class EditTimeEntryViewModel : ModalViewModelBase
    {
        private AttendanceViewModel.TimeAppointment appointment;
        private Action<AttendanceViewModel.TimeAppointment, bool> action;
        private bool isAdd;

        private System.Nullable<System.DateTime> start;
        private System.Nullable<System.DateTime> end;
        private int breaks;
        private bool autoAddBreaks;

        /// <summary>
        /// Set by the caller in Show; the house picker is offered only when this is true.
        /// </summary>
        private bool allowedShowHouses;
        private bool showHouses;

        public bool ShowHouses
        {
            get
            {
                return this.showHouses;
            }

            set
            {
                if (value == this.showHouses)
                {
                    return;
                }

                this.showHouses = value;
                this.NotifyOfPropertyChange(() => this.ShowHouses);
            }
        }

        public void Show(AttendanceViewModel.TimeAppointment appointment, Action<AttendanceViewModel.TimeAppointment, bool> action, List<HouseData> houses, bool showHouses)
        {
            this.appointment = appointment;
            this.action = action;
            this.Houses = houses;
            this.allowedShowHouses = showHouses;

            // The house picker appears only for picking work: a category that is not a
            // WorkTypeCategory gives null here, and null never equals Picking, so ShowHouses stays
            // false.
            this.ShowHouses = this.allowedShowHouses && (this.appointment.Category as AttendanceViewModel.WorkTypeCategory)?.WorkType.Type == ValreTra.FarmManager.Configuration.Data.WorkTypeType.Picking;

            // The entry's values are copied into the properties, so edits do not touch the
            // TimeEntry until Save writes them back.
            this.Start = appointment.TimeEntry.StartTime;
            this.End = appointment.TimeEntry.EndTime;
            this.Breaks = appointment.TimeEntry.Breaks;
            this.Resource = appointment.Resources.First().DisplayName;
            // A shift with no work type has no category.
            this.Category = appointment.Category?.DisplayName;
            this.Date = appointment.TimeEntry.Date;
            this.House = appointment.TimeEntry.HouseGuid;

            this.shell.ShowInModal(this, true);
        }

        public string Resource { get; set; }

        public string Category { get; set; }

        public DateTime Date { get; set; }

        public DateTime? Start
        {
            get
            {
                return this.start;
            }
            set
            {
                if (value.Equals(this.start)) {  return; }

                this.start = value;
                this.NotifyOfPropertyChange(() => this.Start);
                this.NotifyOfPropertyChange(() => this.CanSave);
            }
        }

        public DateTime? End
        {
            get
            {
                return this.end;
            }
            set
            {
                if (value.Equals(this.end))
                {
                    return;
                }

                this.end = value;
                this.NotifyOfPropertyChange(() => this.End);
                this.NotifyOfPropertyChange(() => this.CanSave);
            }
        }

        public int Breaks
        {
            get
            {
                return this.breaks;
            }
            set
            {
                if (value == this.breaks)
                {
                    return;
                }

                this.breaks = value;
                this.NotifyOfPropertyChange(() => this.Breaks);
                this.NotifyOfPropertyChange(() => this.CanSave);
            }
        }

        public bool AutoAddBreaks
        {
            get
            {
                return this.autoAddBreaks;
            }
            set
            {
                this.autoAddBreaks = value;
                // AddBreaks is the inverse, so bindings to it follow.
                this.NotifyOfPropertyChange(() => this.AddBreaks);
            }
        }

        /// <summary>
        /// Inverse of AutoAddBreaks for binding; the empty setter lets a two-way binding exist
        /// without changing anything.
        /// </summary>
        public bool AddBreaks
        {
            get
            {
                return !this.AutoAddBreaks;
            }
            set
            {
            }
        }

        public Guid? House { get; set; }

        public List<HouseData> Houses { get; private set; }

        /// <summary>
        /// Only the time of day of Start and End is used, and both are placed on Date, so an end
        /// past midnight never passes. Example: start 08:00, end 08:20 and breaks 30 give 08:30
        /// &gt; 08:20, so saving is blocked; with breaks 20 it is allowed.
        /// </summary>
        public bool CanSave
        {
            get
            {
                return this.Start != null
                    && this.End != null
                    && (this.Date.Date + this.Start.Value.TimeOfDay).AddMinutes(this.Breaks) <= (this.Date.Date + this.End.Value.TimeOfDay);
            }

            set
            {
            }
        }

        public void Save()
        {
            var a = action;
            if (a != null)
            {
                // Start and End are rebuilt on Date, so a time value carrying another day's date
                // still lands on this entry's day.
                appointment.TimeEntry.StartTime = this.Start.HasValue ? (this.Date.Date + this.Start.Value.TimeOfDay) : (DateTime?)null;
                appointment.TimeEntry.EndTime = this.End.HasValue ? (this.Date.Date + this.End.Value.TimeOfDay) : (DateTime?)null;
                appointment.TimeEntry.Breaks = this.Breaks;
                // A house chosen while the picker was hidden is dropped.
                appointment.TimeEntry.HouseGuid = this.ShowHouses ? this.House : null;

                // The callback receives the same appointment object that was edited, plus whether
                // breaks should be added automatically.
                a(appointment, this.AutoAddBreaks);
            }
            this.Close();
        }

        public override void Close()
        {
            // Cleared before closing, so a Save after Close skips the write-back and the callback.
            this.action = null;
            base.Close();
            this.shell.CloseModalView(true);
        }
    }
}
