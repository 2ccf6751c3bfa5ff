/*
 * Backs the modal for adding, editing or deleting a work-type break. The break's start offset is
 * stored in minutes but shown to the view as a time of day. Save copies the start time and
 * duration onto the break object, passes it to whichever callback the constructor supplied, then
 * closes the modal.
 */
using System;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration.Views
{
    public class EditBreakViewModel : ModalViewModelBase
    {
        private readonly Action<WorkTypeBreakData> added;
        private readonly Action<WorkTypeBreakData> edited;
        private readonly Action<WorkTypeBreakData> deleted;
        private readonly WorkTypeBreakData breakData;
        private bool isAdd;
        private DateTime timeFromStart;

        public EditBreakViewModel(Guid workType, Action<WorkTypeBreakData> added)
        {
            this.added = added;
            this.edited = null;
            this.deleted = null;
            IsAdd = true;
            // A new break starts as fixed-duration and tied to the given work type. Its start
            // offset and duration come from the object's own defaults.
            this.breakData = new WorkTypeBreakData
            {
                WorkTypeGuid = workType,
                IsFixedDuration = true
            };
            // The minutes are shown as a time on today's date, so 90 becomes 01:30.
            this.TimeFromStart = DateTime.Now.Date.AddMinutes(this.breakData.TimeFromStart);
            this.FixedDuration = this.breakData.FixedDuration;
        }

        public EditBreakViewModel(WorkTypeBreakData breakToEdit, Action<WorkTypeBreakData> edited, Action<WorkTypeBreakData> deleted)
        {
            this.edited = edited;
            this.deleted = deleted;
            this.added = null;
            IsAdd = false;
            this.breakData = breakToEdit;
            this.TimeFromStart = DateTime.Now.Date.AddMinutes(this.breakData.TimeFromStart);
            this.FixedDuration = breakToEdit.FixedDuration;
        }

        public bool IsAdd
        {
            get => isAdd;
            set
            {
                isAdd = value;
                NotifyOfPropertyChange(nameof(IsAdd));
                NotifyOfPropertyChange(nameof(IsNotAdd));
            }
        }

        public bool IsNotAdd
        {
            get => !isAdd;
            set { }
        }

        public int FixedDuration { get; set; }

        public DateTime TimeFromStart
        {
            get => timeFromStart;
            set
            {
                if (value.Equals(timeFromStart))
                {
                    return;
                }
                timeFromStart = value;
                NotifyOfPropertyChange(() => TimeFromStart);
            }
        }

        public void Save()
        {
            // Only the time of day is read back, so 01:30 saves as 90 and the stored value stays
            // within 0–1439.
            breakData.TimeFromStart = (int)TimeFromStart.TimeOfDay.TotalMinutes;
            breakData.FixedDuration = FixedDuration;
            // added is set only in add mode. Otherwise edited is called with the same object that
            // was passed in, now changed in place.
            if (this.added != null) this.added(this.breakData);
            else this.edited(this.breakData);
            this.shell.CloseModalView();
        }

        public void Cancel()
        {
            this.shell.CloseModalView();
        }

        public void Delete()
        {
            // In add mode there is no delete callback, so this only closes the modal.
            if(this.deleted != null) this.deleted(this.breakData);
            this.shell.CloseModalView();
        }
    }
}
