/*
 * Drives a clock-on/clock-off station: typing a sticker selects a picker, a status lookup decides
 * whether the next action starts or stops their shift, and Clock raises the matching event.
 * Show(pickers, workTypes) supplies the lists, and Filter's setter runs Search. Search raises
 * GetStatus, and the host answers through SetStatus, which is what enables Clock. Clock resets the
 * screen for the next picker before raising ClockOn or ClockOff.
 */
namespace ValreTra.FarmManager.Attendance.Views
{
    using Caliburn.Micro;
    using ValreTra.FarmManager.Configuration.Data;
    using ValreTra.FarmManager.Picking.Data;
    using ValreTra.FarmManager.Picking.Service;
    using ValreTra.FarmManager.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class RecordTimeViewModel : ViewModelBase, IRecordTimeView
    {
        public event Action<PickerData, DateTime> GetStatus;
        
        public event Action<PickerData, DateTime, WorkTypeData> ClockOn;

        public event Action<PickerData, DateTime, WorkTypeData> ClockOff;

        private List<PickerData> pickers;
        private List<WorkTypeData> workTypes;

        private PickerData picker;
        private string filter;

        /// <summary>
        /// Null until SetStatus answers for the current picker; CanClock stays false while it is
        /// null.
        /// </summary>
        private bool? isClockedOn;
        private string message;
        private string clockMessage;

        public string Filter
        {
            get
            {
                return this.filter;
            }
            set
            {
                this.filter = value;
                this.NotifyOfPropertyChange("Filter");
                this.NotifyOfPropertyChange("CanSearch");

                // Every change to the text searches again, so a picker is selected as soon as the
                // sticker matches exactly.
                this.Search();
            }
        }

        public string SelectedPickerName
        {
            get
            {
                if (this.picker == null)
                {
                    return string.Empty;
                }
                return this.picker.Forename + " " + this.picker.Surname;
            }
            set
            {}
        }

        public bool CanSearch
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.filter);
            }
            set
            {}
        }

        public bool FilterIsFocused
        {
            get
            {
                return this.picker == null;
            }
            set
            {}
        }

        public void Search()
        {
            // The match is on the whole sticker, ignoring case; a partial sticker or a null filter
            // selects no picker.
            this.picker = this.pickers != null ? this.pickers.FirstOrDefault(p => p.Sticker.Equals(this.filter, StringComparison.OrdinalIgnoreCase)) : null;

            this.isClockedOn = null;
            this.Message = string.Empty;

            this.NotifyOfPropertyChange("CanClock");
            this.NotifyOfPropertyChange("SelectedPickerName");
            this.NotifyOfPropertyChange("FilterIsFocused");

            this.ClockMessage = string.Empty;

            if (this.picker != null && this.GetStatus != null)
            {
                // The status comes back later through SetStatus; until then the previous status
                // stays cleared by the lines above.
                this.GetStatus(this.picker, DateTime.Now);
            }
        }

        public override void Show()
        {
            base.Show();

            this.shell.ResetContentPanel(true);
            this.shell.ShowInContentPanel(this, true);
        }

        public void Show(List<PickerData> pickers, List<WorkTypeData> workTypes)
        {
            this.pickers = pickers;
            this.workTypes = workTypes;

            // Leading zeros are stripped so a typed "42" matches a stored "0042".
            this.pickers.ForEach(p => p.Sticker = p.Sticker.TrimStart(new[] { '0' }));
        }

        public void SetStatus(PickerData pickerData, List<Attendance.Data.TimeData> data)
        {
            // A reply for a picker that is no longer selected is ignored, so a slow lookup cannot
            // set another picker's status.
            if (pickerData == this.picker)
            {
                var status = data.LastOrDefault();
                // Only the last entry counts: with no end time the picker is on shift and
                // ClockMessage becomes Stop; with no entry at all, or with an end time, it becomes
                // Start.
                this.isClockedOn = status != null && !status.EndTime.HasValue;
                this.Message = status == null ? "Not clocked in today" : this.isClockedOn.Value ? "Clocked in at " + status.StartTime.Value.ToShortTimeString() : "Clocked out at " + status.EndTime.Value.ToShortTimeString();

                this.NotifyOfPropertyChange("CanClock");
                this.ClockMessage = this.isClockedOn.Value ? "Stop" : "Start";
            }
        }

        public string Message
        {
            get
            {
                return this.message;
            }
            set
            {
                this.message = value;
                this.NotifyOfPropertyChange("Message");
            }
        }

        public bool CanClock
        {
            get
            {
                return this.picker != null && this.isClockedOn.HasValue;
            }
            set
            {}
        }

        public string ClockMessage
        {
            get
            {
                return this.clockMessage;
            }
            set
            {
                this.clockMessage = value;
                this.NotifyOfPropertyChange("ClockMessage");
            }
        }

        public void Clock()
        {
            // The picker and state are captured first because setting Filter to null below runs
            // Search, which clears both.
            var p = this.picker;
            var cl = this.isClockedOn;

            if (p == null || cl == null)
            {
                return;
            }

            // reset ready for next picker
            this.picker = null;
            this.Filter = null;
            this.Message = null;
            this.NotifyOfPropertyChange("CanClock");
            this.NotifyOfPropertyChange("CanSearch");
            this.NotifyOfPropertyChange("SelectedPickerName");
            this.NotifyOfPropertyChange("FilterIsFocused");
            this.ClockMessage = string.Empty;

            if (!cl.Value)
            {
                // The work type is the picker's own; a picker with no work type, or with one not
                // in the list, gets null.
                this.ClockOn(p, DateTime.Now, this.workTypes.FirstOrDefault(w => w.Guid == p.WorkTypeGuid.GetValueOrDefault(Guid.Empty)));
            }
            else
            {
                this.ClockOff(p, DateTime.Now, this.workTypes.FirstOrDefault(w => w.Guid == p.WorkTypeGuid.GetValueOrDefault(Guid.Empty)));
            }
        }
    }
}
