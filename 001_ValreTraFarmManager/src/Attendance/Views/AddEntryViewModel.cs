/*
 * Collects one new entry in a modal dialog: either a dated attendance record or a timed work
 * entry. The caller supplies callbacks that receive the finished entry. Show stores the callbacks
 * and choice lists, seeds the date, times and picker, then opens this view model in the shell's
 * modal area. Setters raise change notices for themselves and for CanAdd, so the add action's
 * enabled state follows every edit. Choosing a picker that has a work type selects that work type,
 * which in turn decides whether the house choice appears. Add builds the record only when CanAdd
 * holds, invokes the matching callback and closes; Close drops the callbacks and lists before
 * closing the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance.Views
{
    internal class AddEntryViewModel : ModalViewModelBase
    {
        private bool isAttendance;
        /// <summary>
        /// Starts true, but CanAdd and Add branch on IsAttendance, not on this flag.
        /// </summary>
        private bool isTime = true;
        private DateTime date;
        private bool autoAddBreaks;
        private DateTime start;
        private DateTime end;
        private int? breaks;
        private AttendanceViewModel.PickerResource pickerResource;
        private AttendanceViewModel.WorkTypeCategory workTypeCategory;
        private AttendanceViewModel.AttendanceTypeCategory attendanceTypeCategory;
        /// <summary>
        /// Receives the built time entry together with the AutoAddBreaks flag, so the receiver
        /// decides how breaks are added.
        /// </summary>
        private Action<TimeData, bool> addTimeEntry;
        private Action<Data.Attendance> addAttendance;
        private Guid? house;
        /// <summary>
        /// Gate set by Show; ShowHouses can only become true while this is true.
        /// </summary>
        private bool allowedShowHouses;
        private bool showHouses;

        /// <summary>
        /// The lists are assigned before PickerResource because that setter searches
        /// WorkTypeCategories. Setting the picker first would search a null or stale list whenever
        /// the picker has a work type. Date keeps only its date part.
        /// </summary>
        public void Show(Action<TimeData, bool> addTimeEntry, Action<Data.Attendance> addAttendance, DateTime date, AttendanceViewModel.PickerResource picker, DateTime start, DateTime end, List<AttendanceViewModel.PickerResource> pickers, List<AttendanceViewModel.WorkTypeCategory> worktypes, List<AttendanceViewModel.AttendanceTypeCategory> attendanceTypeCategories, List<HouseData> houses, bool allowedShowHouses)
        {
            this.addTimeEntry = addTimeEntry;
            this.addAttendance = addAttendance;
            Date = date.Date;
            Start = start;
            End = end;
            Houses = houses;
            house = null;
            this.allowedShowHouses = allowedShowHouses;
            PickerResources = pickers;
            WorkTypeCategories = worktypes;
            AttendanceTypeCategories = attendanceTypeCategories;
            PickerResource = picker;
            shell.ShowInModal(this, true);
        }

        /// <summary>
        /// Derived in the WorkTypeCategory setter; it raises a notice only when the value actually
        /// changes.
        /// </summary>
        public bool ShowHouses
        {
            get { return showHouses; }
            set
            {
                if (value == showHouses) return;
                showHouses = value;
                NotifyOfPropertyChange(() => ShowHouses);
            }
        }

        /// <summary>
        /// Plain auto-property with no change notice; Add reads it only while ShowHouses is true.
        /// </summary>
        public Guid? House { get; set; }
        public List<HouseData> Houses { get; private set; }

        /// <summary>
        /// Chooses which rule CanAdd applies and which branch Add takes, so CanAdd is re-announced.
        /// </summary>
        public bool IsAttendance
        {
            get { return isAttendance; }
            set
            {
                if (value.Equals(isAttendance)) return;
                isAttendance = value;
                NotifyOfPropertyChange(() => CanAdd);
                NotifyOfPropertyChange(() => IsAttendance);
            }
        }

        public bool IsTime
        {
            get { return isTime; }
            set
            {
                if (value.Equals(isTime)) return;
                isTime = value;
                NotifyOfPropertyChange(() => IsTime);
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        public bool AutoAddBreaks
        {
            get { return autoAddBreaks; }
            set
            {
                if (value.Equals(autoAddBreaks)) return;
                autoAddBreaks = value;
                NotifyOfPropertyChange(() => AutoAddBreaks);
                NotifyOfPropertyChange(() => AddBreaks);
            }
        }

        /// <summary>
        /// Inverse of AutoAddBreaks for binding; writes are ignored, and the AutoAddBreaks setter
        /// raises this property's notice.
        /// </summary>
        public bool AddBreaks
        {
            get { return !autoAddBreaks; }
            set {  }
        }

        public DateTime Date
        {
            get { return date; }
            set
            {
                if (value.Equals(date)) return;
                date = value;
                NotifyOfPropertyChange(() => Date);
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        public DateTime Start
        {
            get { return start; }
            set
            {
                if (value.Equals(start)) return;
                start = value;
                NotifyOfPropertyChange(() => Start);
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        public DateTime End
        {
            get { return end; }
            set
            {
                if (value.Equals(end)) return;
                end = value;
                NotifyOfPropertyChange(() => End);
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        /// <summary>
        /// Break length in minutes. Null counts as zero in CanAdd and leaves the entry's breaks
        /// untouched in Add.
        /// </summary>
        public int? Breaks
        {
            get { return breaks; }
            set
            {
                if (value == breaks) return;
                breaks = value;
                NotifyOfPropertyChange(() => Breaks);
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        public AttendanceViewModel.PickerResource PickerResource
        {
            get { return pickerResource; }
            set
            {
                if (Equals(value, pickerResource)) return;
                pickerResource = value;
                NotifyOfPropertyChange(() => PickerResource);
                NotifyOfPropertyChange(() => CanAdd);
                // If the picker has a default work type, the matching category is selected. When
                // no category matches, FirstOrDefault yields null, which clears the work type and
                // hides houses. A picker without a work type keeps the current category.
                if (pickerResource != null)
                {
                    if (pickerResource.Picker.WorkTypeGuid.HasValue)
                    {
                        WorkTypeCategory = WorkTypeCategories.FirstOrDefault(wkt => wkt.WorkType.Guid.Equals(pickerResource.Picker.WorkTypeGuid.Value));
                    }
                }
            }
        }

        public AttendanceViewModel.WorkTypeCategory WorkTypeCategory
        {
            get { return workTypeCategory; }
            set
            {
                if (Equals(value, workTypeCategory)) return;
                workTypeCategory = value;
                NotifyOfPropertyChange(() => WorkTypeCategory);
                NotifyOfPropertyChange(() => CanAdd);
                // Houses show only when allowed and the chosen work type is Picking; a null
                // category hides them.
                ShowHouses = allowedShowHouses && workTypeCategory != null && workTypeCategory.WorkType.Type == WorkTypeType.Picking;
            }
        }

        public AttendanceViewModel.AttendanceTypeCategory AttendanceTypeCategory
        {
            get { return attendanceTypeCategory; }
            set
            {
                if (Equals(value, attendanceTypeCategory)) return;
                attendanceTypeCategory = value;
                NotifyOfPropertyChange(() => AttendanceTypeCategory);
                NotifyOfPropertyChange(() => CanAdd);
            }
        }

        public List<AttendanceViewModel.PickerResource> PickerResources { get; set; }
        public List<AttendanceViewModel.WorkTypeCategory> WorkTypeCategories { get; set; }
        public List<AttendanceViewModel.AttendanceTypeCategory> AttendanceTypeCategories { get; set; }

        /// <summary>
        /// Setter is empty so the property can be bound two-way.
        /// </summary>
        public bool CanAdd
        {
            get
            {
                if (IsAttendance)
                {
                    return PickerResource != null && AttendanceTypeCategory != null;
                }
                else
                {
                    // Start plus breaks must not pass End, with both times placed on Date.
                    // Example: 08:00 to 09:00 with 30 break minutes gives 08:30 <= 09:00, so
                    // adding is allowed; with 90 minutes it gives 09:30 > 09:00, so it is refused.
                    // Only time of day is used, so an end earlier than the start is refused.
                    return PickerResource != null && (Date.Date + Start.TimeOfDay).AddMinutes(Breaks.GetValueOrDefault()) <= (Date.Date + End.TimeOfDay) && WorkTypeCategory != null;
                }
            }

            set { }
        }

        public void Add ()
        {
            // Add can be invoked directly, not only through a bound button, so the same rule is
            // checked again here.
            if (!CanAdd) return;
            if (IsAttendance)
            {
                Data.Attendance at = new Data.Attendance();
                at.AttendanceType = AttendanceTypeCategory.AttendanceType;
                at.Date = Date.Date;
                at.Picker = PickerResource.Picker;
                addAttendance?.Invoke(at);
            }
            else
            {
                // Start and End contribute only their time of day, so the entry lies on the chosen
                // Date whatever date parts they carry. A house is attached only while the house
                // choice is visible.
                TimeData time = new TimeData()
                                {
                                    Date = Date.Date,
                                    StartTime = Date.Date + Start.TimeOfDay,
                                    EndTime = Date.Date + End.TimeOfDay,
                                    Picker = PickerResource.Picker,
                                    WorkType = WorkTypeCategory.WorkType,
                                    HouseGuid = ShowHouses ? House : null
                                };
                // Manual break minutes are copied only when auto-adding is off and a value was
                // entered. Otherwise the entry's breaks stay as the new TimeData has them.
                if (!AutoAddBreaks)
                {
                    if (Breaks.HasValue)
                    {
                        time.Breaks = Breaks.Value;
                    }
                }

                addTimeEntry?.Invoke(time, AutoAddBreaks);
            }
            // Runs after either branch, so a successful add always ends the dialog.
            Close();
        }

        /// <summary>
        /// Clears the callbacks and lists so this instance holds nothing from the last use. Show
        /// must run again before the next add, since it restores them. The base close runs before
        /// the shell's modal is closed.
        /// </summary>
        public override void Close()
        {
            addTimeEntry = null;
            addAttendance = null;
            PickerResources = null;
            WorkTypeCategories = null;
            AttendanceTypeCategories = null;
            base.Close();
            shell.CloseModalView(true);
        }
    }
}
