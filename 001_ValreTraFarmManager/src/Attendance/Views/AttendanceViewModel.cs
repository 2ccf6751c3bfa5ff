/*
 * Backs a Telerik ScheduleView that shows pickers' clock time entries and day-long attendance
 * records as appointments, one row per picker. Setup fills the work-type and attendance-type
 * category lookups and the house lookup. ShowAttendance then rebuilds picker resources and
 * converts the records, and the conversions index those lookups, so Setup has to run first. When
 * the visible range moves to other days, Data is cleared and the ShowDate callback is asked for
 * the new range. Edits, creation and deletion cancel the scheduler's own dialogs, open this
 * module's view models, pass results to the Save/Delete callbacks, then patch Data in place.
 */
namespace ValreTra.FarmManager.Attendance.Views
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    using Configuration.Data;

    using Houses.Data;

    using ValreTra.FarmManager.Common;

    using ValreTra.FarmManager.Attendance.Data;

    using ValreTra.FarmManager.Picking.Data;
    using ValreTra.FarmManager.Shell.Views;

    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.ScheduleView;

    using UI;

    public class AttendanceViewModel : UI.ViewModelBase, IAttendanceView
    {
        /// <summary>
        /// Work-type and attendance-type categories are kept in separate lists because
        /// AddEntryViewModel receives them separately; Setup also merges them into Categories.
        /// </summary>
        private readonly List<WorkTypeCategory> worktypeCategories = new List<WorkTypeCategory>();

        private readonly List<AttendanceTypeCategory> attendanceCategories = new List<AttendanceTypeCategory>();

        /// <summary>
        /// Both lookups are keyed by the work type's or attendance type's Guid. The conversions
        /// index them directly, so an unknown Guid throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Guid, Category> worktypeCategoryLookup = new Dictionary<Guid, Category>();
        private readonly Dictionary<Guid, Category> attendanceCategoryLookup = new Dictionary<Guid, Category>();

        /// <summary>
        /// The resources list and the lookup by picker Guid are reconciled together by
        /// BuildResources, together with the Employee resource type's own Resources collection.
        /// </summary>
        private readonly List<PickerResource> resources = new List<PickerResource>();
        private readonly Dictionary<Guid, PickerResource> resourceLookup = new Dictionary<Guid, PickerResource>();

        /// <summary>
        /// The single resource type named "Employee"; employeeResourceTypes holds only it and is
        /// what ResourceTypes returns.
        /// </summary>
        private readonly ResourceType emplyeeResourceType;
        private readonly List<IResourceType> employeeResourceTypes = new List<IResourceType>();

        private DateTime date;

        private ObservableCollection<Appointment> data;

        private List<Category> categories;
        private ICommand visibleRangeChanged;
        private List<HouseData> houses;
        private Dictionary<Guid, HouseData> houseLookup;
        private bool allowShowHouses;
        /// <summary>
        /// fromDate and toDate hold only the date parts of the last loaded range, so
        /// VisibleRangeExecuted can skip reloads when the same days stay in view.
        /// </summary>
        private DateTime fromDate;
        private DateTime toDate;
        /// <summary>
        /// Set by Edit and read by ShowDialog to decide whether the edit dialog is for a time
        /// entry.
        /// </summary>
        private IAppointment appointment;
        private DateTime? minDate;
        private TimeSpan minTimeOfDay;
        private TimeSpan maxTimeOfDay;

        public AttendanceViewModel()
        {
            this.emplyeeResourceType = new ResourceType("Employee");
            this.employeeResourceTypes.Add(this.emplyeeResourceType);
        }

        public override string Title => "Attendance";

        /// <summary>
        /// Resets the visible hours to the full day and creates the range command each time the
        /// view is shown.
        /// </summary>
        public void Show()
        {
            base.Show();
            this.shell.ResetContentPanel();
            this.shell.ShowInContentPanel(this);

            this.MinTimeOfDay = new TimeSpan(0, 0, 0);
            this.MaxTimeOfDay = new TimeSpan(23, 59, 59);

            this.VisibleRangeChanged = new DelegateCommand(this.VisibleRangeExecuted);
        }

        /// <summary>
        /// Only a DateSpan whose start or end date differs from the last loaded range triggers a
        /// load. For example, scrolling within the same days compares equal and returns; any other
        /// parameter type is ignored.
        /// </summary>
        private void VisibleRangeExecuted(object param)
        {
            var span = param as DateSpan;
            if (span == null || (span.Start.Date == this.fromDate.Date && span.End.Date == this.toDate.Date))
            {
                return;
            }

            this.fromDate = span.Start.Date;
            this.toDate = span.End.Date;
            // The stored range is date-only, but Load receives the span's full start and end
            // values.
            this.Load(span.Start, span.End);
        }

        /// <summary>
        /// This setter and the ones below return early on an unchanged value, so a notification is
        /// raised only on a real change.
        /// </summary>
        public TimeSpan MinTimeOfDay
        {
            get
            {
                return this.minTimeOfDay;
            }
            set
            {
                if (value.Equals(this.minTimeOfDay))
                {
                    return;
                }

                this.minTimeOfDay = value;
                this.NotifyOfPropertyChange(() => this.MinTimeOfDay);
            }
        }

        public TimeSpan MaxTimeOfDay
        {
            get
            {
                return this.maxTimeOfDay;
            }
            set
            {
                if (value.Equals(this.maxTimeOfDay))
                {
                    return;
                }

                this.maxTimeOfDay = value;
                this.NotifyOfPropertyChange(() => this.MaxTimeOfDay);
            }
        }

        public DateTime Date
        {
            get
            {
                return this.date;
            }
            set
            {
                if (value.Equals(this.date))
                {
                    return;
                }

                this.date = value;
                this.NotifyOfPropertyChange(() => this.Date);
            }
        }

        public DateTime? MinDate
        {
            get
            {
                return this.minDate;
            }
            set
            {
                if (value.Equals(this.minDate))
                {
                    return;
                }

                this.minDate = value;
                this.NotifyOfPropertyChange(() => this.MinDate);
            }
        }

        public ICommand VisibleRangeChanged
        {
            get
            {
                return this.visibleRangeChanged;
            }
            set
            {
                if (Equals(value, this.visibleRangeChanged))
                {
                    return;
                }

                this.visibleRangeChanged = value;
                this.NotifyOfPropertyChange(() => this.VisibleRangeChanged);
            }
        }

        /// <summary>
        /// Clearing Data first empties the schedule until the owner supplies new records; if
        /// ShowDate is null the schedule simply stays empty.
        /// </summary>
        private void Load(DateTime from, DateTime to)
        {
            this.Data = null;
            this.ShowDate?.Invoke(from, to);
        }

        public ObservableCollection<Appointment> Data
        {
            get
            {
                return this.data;
            }
            set
            {
                if (Equals(value, this.data))
                {
                    return;
                }

                this.data = value;
                this.NotifyOfPropertyChange(() => this.Data);
            }
        }

        /// <summary>
        /// The setter ignores its value, so binding always sees the same list holding the Employee
        /// type.
        /// </summary>
        public List<IResourceType> ResourceTypes
        {
            get
            {
                return this.employeeResourceTypes;
            }
            set
            {
            }
        }

        public List<Category> Categories
        {
            get
            {
                return this.categories;
            }
            set
            {
                if (Equals(value, this.categories))
                {
                    return;
                }

                this.categories = value;
                this.NotifyOfPropertyChange(() => this.Categories);
            }
        }

        /// <summary>
        /// Lists and lookups are cleared before rebuilding, so calling Setup again replaces earlier
        /// categories rather than adding to them.
        /// </summary>
        public void Setup(List<WorkTypeData> workTypes, List<AttendanceType> attendanceTypes, List<HouseData> houses, bool allowShowHouses)
        {
            this.worktypeCategories.RemoveAll();
            this.attendanceCategories.RemoveAll();
            this.worktypeCategoryLookup.Clear();
            this.attendanceCategoryLookup.Clear();

            this.resources.RemoveAll();
            this.resourceLookup.Clear();

            BuildCategories(workTypes, this.worktypeCategories, this.worktypeCategoryLookup);
            BuildAttendanceTypeCategories(attendanceTypes, this.attendanceCategories, this.attendanceCategoryLookup);

            var cats = new List<Category>();
            cats.AddRange(this.worktypeCategories);
            cats.AddRange(this.attendanceCategories);

            // Work-type categories come first, then attendance-type categories.
            this.Categories = cats;
            this.houses = houses;
            // ToDictionary throws on two houses with the same Guid.
            this.houseLookup = houses.ToDictionary(h => h.Guid);
            
            this.allowShowHouses = allowShowHouses;
        }

        /// <summary>
        /// Resources are built before any conversion because both conversions look the picker up in
        /// resourceLookup. Time entries are handled first, and that step also sets MinTimeOfDay and
        /// MaxTimeOfDay.
        /// </summary>
        public void ShowAttendance(List<ValreTra.FarmManager.Attendance.Data.Attendance> data, List<ValreTra.FarmManager.Attendance.Data.TimeData> times, List<PickerData> pickers)
        {
            this.Data?.RemoveAll();
            this.BuildResources(pickers);



            var appts = new List<Appointment>();
            this.BuildTimeEntries(times, appts);

            this.BuildAttendanceEntries(data, appts);

            // A new collection is assigned, so the Data setter raises a change notification.
            this.Data = appts.ToObservableCollection();
        }

        private void BuildAttendanceEntries(List<ValreTra.FarmManager.Attendance.Data.Attendance> attendances, List<Appointment> appts)
        {
            foreach (var time in attendances)
            {
                var app = this.ConvertToAttendanceAppointment(time);
                appts.Add(app);
            }
        }

        /// <summary>
        /// The subject is the attendance type's category display name, which Setup took from its
        /// Description. A picker absent from the resources or a type unknown to Setup throws.
        /// </summary>
        private AttendanceAppointment ConvertToAttendanceAppointment(ValreTra.FarmManager.Attendance.Data.Attendance attendance)
        {
            var app = new AttendanceAppointment(attendance);


            app.Resources.Add(this.resourceLookup[attendance.Picker.Guid]);
            app.Category = this.attendanceCategoryLookup[attendance.AttendanceType.Guid];
            app.Subject = app.Category.DisplayName;

            return app;
        }

        private void BuildTimeEntries(List<ValreTra.FarmManager.Attendance.Data.TimeData> times, List<Appointment> appts)
        {
            // The extremes start inverted so that any real time narrows them. With no entries, min
            // rounds down to 23:00 and max stays 00:00, so the min-greater-than-max branch below
            // shows the whole day.
            var minTime = new TimeSpan(23, 59, 59);
            var maxTime = new TimeSpan(0, 0, 0);

            foreach (var time in times)
            {
                // Entries without a start or end still become appointments; they just do not move
                // the bounds.
                if (time.StartTime.HasValue)
                {
                    if (time.StartTime.Value.TimeOfDay < minTime)
                    {
                        minTime = time.StartTime.Value.TimeOfDay;

                    }
                }

                if (time.EndTime.HasValue)
                {
                    if (time.EndTime.Value.TimeOfDay > maxTime)
                    {
                        maxTime = time.EndTime.Value.TimeOfDay;

                    }
                }

                var app = this.ConvertToTimeAppointment(time);
                appts.Add(app);
            }

            // Min is rounded down and max up to whole hours, ignoring milliseconds. For example,
            // an earliest start of 07:30 gives 07:00 and a latest end of 16:10 gives 17:00. A
            // latest end of 23:30 gives FromHours(24), a span of one full day.
            if (minTime.Minutes > 0 | minTime.Seconds > 0)
            {
                minTime = TimeSpan.FromHours(minTime.Hours);
            }

            if (maxTime.Minutes > 0 || maxTime.Seconds > 0)
            {
                maxTime = TimeSpan.FromHours(maxTime.Hours + 1);
            }

            // With no start before any end, the whole day is shown.
            if (minTime > maxTime)
            {
                minTime = new TimeSpan(0, 0, 0);
                maxTime = new TimeSpan(23, 59, 59);
            }

            // When all starts and ends fall on the same whole hour, for example 09:00, the range
            // would be empty, so one hour is added to give 09:00–10:00.
            if (minTime == maxTime)
            {
                maxTime = maxTime.Add(TimeSpan.FromHours(1));
            }

            this.MinTimeOfDay = minTime;
            this.MaxTimeOfDay = maxTime;
        }

        /// <summary>
        /// Builds the subject from parts. "Clocked on " is added when there is no end time, then
        /// "Picking" (when there is no work type or it is a picking type) or "Hourly", then the
        /// breaks, then the house name. For example, an open picking entry with 30 break minutes in
        /// a known house named North reads "Clocked on Picking (30min breaks) North".
        /// </summary>
        private TimeAppointment ConvertToTimeAppointment(ValreTra.FarmManager.Attendance.Data.TimeData time)
        {
            var app = new TimeAppointment(time);

            app.Subject = string.Empty;
            // This overrides the true set by the TimeAppointment constructor, so time entries are
            // shown by their hours.
            app.IsAllDayEvent = false;

            if (!time.EndTime.HasValue)
            {
                app.Subject = "Clocked on ";
            }

            app.Subject += time.WorkType == null || time.WorkType.Type == WorkTypeType.Picking ? "Picking" : "Hourly";

            if (time.Breaks > 0)
            {
                app.Subject += string.Format(" ({0}min breaks)", time.Breaks);
            }

            app.Resources.Add(this.resourceLookup[time.Picker.Guid]);
            // A category is set only when a work type exists, so entries without one get no
            // category colour.
            if (time.WorkType != null)
            {
                app.Category = this.worktypeCategoryLookup[time.WorkType.Guid];
            }

            HouseData house;
            // The house name is added only for a non-empty Guid found in houseLookup; unknown
            // houses are left out without error.
            if (time.HouseGuid.HasValue)
            {
                if (time.HouseGuid.Value != Guid.Empty)
                {
                    if (this.houseLookup.TryGetValue(time.HouseGuid.Value, out house))
                    {
                        app.Subject += " " + house.Name;
                    }
                }
            }

            return app;
        }

        /// <summary>
        /// Reconciles resources with the incoming pickers. remove starts as a copy of every current
        /// resource, and each picker still present is taken out of it. Whatever remains is dropped
        /// from the list, the lookup and the Employee type. New pickers get a resource shown as
        /// sticker, forename and surname. Existing resources keep their earlier DisplayName and
        /// Picker object.
        /// </summary>
        private void BuildResources(List<PickerData> pickers)
        {
            var remove = new List<PickerResource>(this.resources);
            foreach (var picker in pickers)
            {
                PickerResource res;
                if (!this.resourceLookup.TryGetValue(picker.Guid, out res))
                {
                    var resource = new PickerResource();
                    resource.ResourceName = picker.ToString();
                    resource.Picker = picker;
                    resource.DisplayName = $"{picker.Sticker} {picker.Forename} {picker.Surname}";
                    this.resources.Add(resource);
                    this.resourceLookup[picker.Guid] = resource;
                    this.emplyeeResourceType.Resources.Add(resource);
                }
                else
                {
                    // List.Remove uses PickerResource.Equals, which matches by picker Guid.
                    remove.Remove(res);
                }
            }

            // Only the resources list handed to AddEntryViewModel is sorted by display name.
            // Removals afterwards keep that order.
            this.resources.Sort((a, b) => string.Compare(a.DisplayName, b.DisplayName, StringComparison.OrdinalIgnoreCase));

            foreach (var picker in remove)
            {
                this.emplyeeResourceType.Resources.Remove(picker);
                this.resources.Remove(picker);
                this.resourceLookup.Remove(picker.Picker.Guid);
            }

            remove.Clear();
        }

        /// <summary>
        /// A repeated Guid overwrites the lookup entry, but both categories stay in the list.
        /// </summary>
        private static void BuildAttendanceTypeCategories(List<AttendanceType> attendanceTypes, List<AttendanceTypeCategory> cats, Dictionary<Guid, Category> attlookup)
        {
            foreach (var attendanceType in attendanceTypes)
            {
                var cat = new AttendanceTypeCategory();
                cat.DisplayName = attendanceType.Description;
                cat.CategoryName = attendanceType.Description;
                cat.AttendanceType = attendanceType;
                cats.Add(cat);
                attlookup[attendanceType.Guid] = cat;
            }
        }

        private static void BuildCategories(List<WorkTypeData> workTypes, List<WorkTypeCategory> cats, Dictionary<Guid, Category> catlookup)
        {
            foreach (var workType in workTypes)
            {
                var cat = new WorkTypeCategory();
                cat.CategoryName = workType.Name;
                cat.DisplayName = workType.Name;
                cat.WorkType = workType;
                cats.Add(cat);
                catlookup[workType.Guid] = cat;
            }
        }

        /// <summary>
        /// Two work-type categories are equal when their work types share a Guid, whatever object
        /// holds them.
        /// </summary>
        internal class WorkTypeCategory : Category
        {
            public WorkTypeData WorkType { get; set; }

            public override bool Equals(object obj)
            {
                var cat = obj as WorkTypeCategory;
                return cat != null && cat.WorkType.Guid == this.WorkType.Guid;
            }
        }

        internal class AttendanceTypeCategory : Category
        {
            public AttendanceType AttendanceType { get; set; }
        }

        /// <summary>
        /// Equality by picker Guid is what lets BuildResources find and remove an existing
        /// resource.
        /// </summary>
        internal class PickerResource : Resource
        {
            public PickerData Picker { get; set; }

            public override bool Equals(object obj)
            {
                var r = obj as PickerResource;
                return r != null && r.Picker.Guid == this.Picker.Guid;
            }
        }

        /// <summary>
        /// Start joins the date part of Date with the time of day of StartTime. Without an end time
        /// the appointment is 15 minutes long so an open entry still shows, for example
        /// 08:00–08:15.
        /// </summary>
        internal class TimeAppointment : Appointment
        {
            public TimeAppointment( TimeData time)
            {
                this.TimeEntry = time;
                if (time.StartTime.HasValue)
                {
                    this.Start = time.Date.Date + time.StartTime.Value.TimeOfDay;
                }

                if (!time.EndTime.HasValue)
                {
                    this.End = this.Start.AddMinutes(15);
                }
                else
                {
                    this.End = time.Date.Date + time.EndTime.Value.TimeOfDay;
                }

                this.IsAllDayEvent = true;

                // These snapshots let Edited tell a drag or resize from the scheduler apart from
                // the times last saved.
                this.CurrentStartTime = this.Start;
                this.CurrentEntTime = this.End;
            }

            public DateTime CurrentStartTime { get; set; }
            public DateTime CurrentEntTime { get; set; }

            public TimeData TimeEntry { get; private set; }
        }

        /// <summary>
        /// An attendance covers its whole day, from Date up to one second before the next midnight.
        /// </summary>
        internal class AttendanceAppointment : Appointment
        {
            public ValreTra.FarmManager.Attendance.Data.Attendance Attendance { get; private set; }

            public AttendanceAppointment( ValreTra.FarmManager.Attendance.Data.Attendance attendance)
            {
                this.Attendance = attendance;
                this.IsAllDayEvent =true;
                this.Start = attendance.Date;
                this.End = attendance.Date.AddDays(1).AddSeconds(-1);
            }
        }

        /// <summary>
        /// Dates before MinDate are clamped; for example, with MinDate set, asking for an earlier
        /// day shows MinDate itself.
        /// </summary>
        public void SetDate(DateTime date)
        {
            if (this.MinDate.HasValue && date < this.MinDate.Value)
            {
                this.Date = this.MinDate.Value;
            }
            else
            {
                this.Date = date;
            }
        }

        public void SetMinDate(DateTime date)
        {
            this.MinDate = date;
        }

        /// <summary>
        /// The bool passed to SaveTimeEntry is the auto-add-breaks choice from the add dialog;
        /// edits pass the dialog's flag and drags pass false.
        /// </summary>
        public Action<TimeData, bool> SaveTimeEntry { get; set; }
        public Action<TimeData> DeleteTimeEntry { get; set; }
        public Action<ValreTra.FarmManager.Attendance.Data.Attendance> SaveAttendanceEntry { get; set; }
        public Action<ValreTra.FarmManager.Attendance.Data.Attendance> DeleteAttendanceEntry { get; set; }


        public Action<DateTime, DateTime> ShowDate { get; set; }

        /// <summary>
        /// The scheduler's built-in dialog is always cancelled. An edit dialog opens only when Edit
        /// captured a time appointment. A delete confirmation looks only at its first appointment,
        /// so other selected appointments are not handled.
        /// </summary>
        public void ShowDialog(ShowDialogEventArgs args)
        {
            args.Cancel = true;

            var appArgs = args.DialogViewModel as AppointmentDialogViewModel;
            if (appArgs != null)
            {
                var app = this.appointment as TimeAppointment;
                if (app != null)
                {
                    var edit = new EditTimeEntryViewModel();
                    edit.Show(app, (app2, b)=>
                    {
                        if (null == this.SaveTimeEntry) return;
                        this.SaveTimeEntry.Invoke(app2.TimeEntry, b);
                        
                        // The old appointment is replaced by a freshly converted one so the
                        // subject, category and times reflect the saved entry.
                        this.Data.Remove(app2);
                        this.Data.Add(this.ConvertToTimeAppointment(app2.TimeEntry));
                    }, this.houses, this.allowShowHouses);

                    return;
                }
            }

            var delArgs = args.DialogViewModel as ConfirmDialogViewModel;
            if (delArgs != null)
            {
                var time = delArgs.Appointments.FirstOrDefault() as TimeAppointment;
                if (time != null)
                {
                    var del = new DeleteTimeEntryViewModel();
                    del.Show(time, ( app) =>
                    {
                        // The appointment is removed from Data even when no DeleteTimeEntry
                        // callback is set.
                        this.DeleteTimeEntry?.Invoke(time.TimeEntry);

                        this.Data.Remove(time);
                    });

                    return;
                }

                var attApp = delArgs.Appointments.FirstOrDefault() as AttendanceAppointment;
                if (attApp != null)
                {
                    var del = new DeleteTimeEntryViewModel();
                    del.Show(attApp, app =>
                    {
                        this.DeleteAttendanceEntry?.Invoke(attApp.Attendance);

                        this.Data.Remove(attApp);
                    });

                    return;
                }
            }
        }


        /// <summary>
        /// Remembers the appointment being edited so the following ShowDialog can open the matching
        /// editor.
        /// </summary>
        public void Edit(AppointmentEditingEventArgs args)
        {
            this.appointment = args.Appointment;
        }

        /// <summary>
        /// Applies a drag or resize to the time entry. Start is copied when it moved. End is copied
        /// when it moved and either the entry already had an end or the length changed. For
        /// example, moving an open 08:00–08:15 entry to 09:00–09:15 keeps it at 15 minutes, so
        /// EndTime stays empty, while stretching it sets an end.
        /// </summary>
        public void Edited(AppointmentEditedEventArgs args)
        {
            var time = args.Appointment as TimeAppointment;
            if (time != null)
            {
                if (null == this.SaveTimeEntry) return;

                if (time.CurrentStartTime != time.Start)
                {
                    time.TimeEntry.StartTime = time.Start;
                }

                if (time.CurrentEntTime != time.End
                    && (time.TimeEntry.EndTime.HasValue || time.End - time.Start != time.CurrentEntTime - time.CurrentStartTime))
                {
                    time.TimeEntry.EndTime = time.End;
                }

                // The snapshot is refreshed so the next edit compares against what was just saved.
                time.CurrentStartTime = time.Start;
                time.CurrentEntTime = time.End;

                this.SaveTimeEntry.Invoke(time.TimeEntry, false);

                return;
            }
        }

        /// <summary>
        /// Shows the level-1 authentication dialog with a callback that does nothing, and cancels
        /// the scheduler's own deletion.
        /// </summary>
        public void Delete(AppointmentDeletingEventArgs args)
        {
            var viewModel = new AuthenticateViewModel();
            viewModel.ShowLevel1(b => { }, false);

            args.Cancel = true;
        }

        /// <summary>
        /// The first resource of the new slot is taken as the picker; if it is not a PickerResource
        /// the dialog receives null. Each of the two callbacks saves, then appends the converted
        /// appointment, or does nothing when its Save callback is null. The scheduler's own
        /// creation is cancelled.
        /// </summary>
        public void Create(AppointmentCreatingEventArgs args)
        {
            var picker = args.Appointment.Resources[0] as PickerResource;

            var addView = new AddEntryViewModel();
            addView.Show((@add, autoAddBreaks) =>
            {
                if (null == this.SaveTimeEntry) return;
                this.SaveTimeEntry.Invoke(@add, autoAddBreaks);

                var time = this.ConvertToTimeAppointment(@add);
                this.Data.Add(time);
            },att =>
            {
                if (null == this.SaveAttendanceEntry) return;
                this.SaveAttendanceEntry.Invoke(att);

                var attApp = this.ConvertToAttendanceAppointment(att);
                this.Data.Add(attApp);
            }, args.Appointment.Start.Date, picker, args.Appointment.Start, args.Appointment.End, 
                this.resources, this.worktypeCategories, this.attendanceCategories, 
                this.houses, this.allowShowHouses);

            args.Cancel = true;
        }
    }
}
