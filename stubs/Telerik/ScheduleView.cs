// Stand-in for Telerik UI for WPF (not served by any package registry here): the schedule view, its appointments,
// categories, resources and grouping by resource, and the events of its dialogs and appointments with their arguments. Only the
// members the app uses; drawn as a list of the day's appointments per resource, with no drag, resize or theme.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.ScheduleView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The schedule view. Its visible range is the day of CurrentDate; setting CurrentDate raises
    /// VisibleRangeChanged and runs VisibleRangeChangedCommand with the new range. It draws the appointments of the
    /// visible range, each by its subject and times, in a row per resource of the resource type that its
    /// ResourceGroupDescription names (one list without one). Selecting an appointment sets SelectedAppointment;
    /// double-clicking one raises AppointmentEditing, then ShowDialog with an AppointmentDialogViewModel; the Delete
    /// key raises ShowDialog with a ConfirmDialogViewModel of the selected appointment, then AppointmentDeleting
    /// unless that is cancelled; double-clicking a row's free space raises AppointmentCreating with a new appointment
    /// of that row's resource, starting on CurrentDate at the first view definition's DayStartTime.
    /// </summary>
    public class RadScheduleView : ContentControl
    {
        public static readonly DependencyProperty CurrentDateProperty =
            DependencyProperty.Register("CurrentDate", typeof(DateTime), typeof(RadScheduleView),
                new FrameworkPropertyMetadata(DateTime.Today, (d, e) => ((RadScheduleView)d).OnVisibleRangeChanged()));

        public static readonly DependencyProperty VisibleRangeChangedCommandProperty =
            DependencyProperty.Register("VisibleRangeChangedCommand", typeof(ICommand), typeof(RadScheduleView));

        public static readonly DependencyProperty AppointmentsSourceProperty =
            DependencyProperty.Register("AppointmentsSource", typeof(IEnumerable), typeof(RadScheduleView),
                new PropertyMetadata(null, (d, e) => ((RadScheduleView)d).OnAppointmentsSourceChanged(e)));

        public static readonly DependencyProperty ResourceTypesSourceProperty =
            DependencyProperty.Register("ResourceTypesSource", typeof(IEnumerable), typeof(RadScheduleView),
                new PropertyMetadata(null, (d, e) => ((RadScheduleView)d).Draw()));

        public static readonly DependencyProperty CategoriesSourceProperty =
            DependencyProperty.Register("CategoriesSource", typeof(IEnumerable), typeof(RadScheduleView));

        public static readonly DependencyProperty GroupDescriptionsSourceProperty =
            DependencyProperty.Register("GroupDescriptionsSource", typeof(IEnumerable), typeof(RadScheduleView),
                new PropertyMetadata(null, (d, e) => ((RadScheduleView)d).Draw()));

        public static readonly DependencyProperty SelectedAppointmentProperty =
            DependencyProperty.Register("SelectedAppointment", typeof(object), typeof(RadScheduleView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((RadScheduleView)d).ShowSelection()));

        private readonly List<ListBox> rows = new List<ListBox>();
        private bool drawing;

        public event EventHandler VisibleRangeChanged;
        public event EventHandler<ShowDialogEventArgs> ShowDialog;
        public event EventHandler<AppointmentCreatingEventArgs> AppointmentCreating;
        public event EventHandler<AppointmentEditingEventArgs> AppointmentEditing;
        /// <summary>
        /// AppointmentEdited is never raised in this stub, while the real schedule view raises it
        /// once an edited appointment is saved.
        /// </summary>
        public event EventHandler<AppointmentEditedEventArgs> AppointmentEdited;
        public event EventHandler<AppointmentDeletingEventArgs> AppointmentDeleting;

        public ObservableCollection<ViewDefinitionBase> ViewDefinitions { get; } = new ObservableCollection<ViewDefinitionBase>();

        public DateTime CurrentDate
        {
            get { return (DateTime)GetValue(CurrentDateProperty); }
            set { SetValue(CurrentDateProperty, value); }
        }

        public ICommand VisibleRangeChangedCommand
        {
            get { return (ICommand)GetValue(VisibleRangeChangedCommandProperty); }
            set { SetValue(VisibleRangeChangedCommandProperty, value); }
        }

        public IEnumerable AppointmentsSource
        {
            get { return (IEnumerable)GetValue(AppointmentsSourceProperty); }
            set { SetValue(AppointmentsSourceProperty, value); }
        }

        public IEnumerable ResourceTypesSource
        {
            get { return (IEnumerable)GetValue(ResourceTypesSourceProperty); }
            set { SetValue(ResourceTypesSourceProperty, value); }
        }

        public IEnumerable CategoriesSource
        {
            get { return (IEnumerable)GetValue(CategoriesSourceProperty); }
            set { SetValue(CategoriesSourceProperty, value); }
        }

        public IEnumerable GroupDescriptionsSource
        {
            get { return (IEnumerable)GetValue(GroupDescriptionsSourceProperty); }
            set { SetValue(GroupDescriptionsSourceProperty, value); }
        }

        public object SelectedAppointment
        {
            get { return GetValue(SelectedAppointmentProperty); }
            set { SetValue(SelectedAppointmentProperty, value); }
        }

        /// <summary>
        /// The visible range is always the one day of CurrentDate here, whereas in the real control
        /// it follows the active view definition, for example its VisibleDays.
        /// </summary>
        public DateSpan VisibleRange => new DateSpan(CurrentDate.Date, CurrentDate.Date.AddDays(1));

        private void OnVisibleRangeChanged()
        {
            VisibleRangeChanged?.Invoke(this, EventArgs.Empty);
            VisibleRangeChangedCommand?.Execute(VisibleRange);
            Draw();
        }

        private void OnAppointmentsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged oldSource)
            {
                oldSource.CollectionChanged -= OnAppointmentsChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newSource)
            {
                newSource.CollectionChanged += OnAppointmentsChanged;
            }

            Draw();
        }

        private void OnAppointmentsChanged(object sender, NotifyCollectionChangedEventArgs e) => Draw();

        /// <summary>
        /// A row per resource of the grouped resource type (or one row with no resource), each a header and a list of
        /// the resource's appointments in the visible range.
        /// </summary>
        private void Draw()
        {
            var range = VisibleRange;
            var appointments = (AppointmentsSource ?? new object[0]).OfType<IAppointment>()
                .Where(a => a.Start < range.End && a.End > range.Start).OrderBy(a => a.Start).ToList();
            var typeName = GroupDescriptionsSource?.OfType<ResourceGroupDescription>().FirstOrDefault()?.ResourceType;
            var resources = typeName == null
                ? new IResource[] { null }
                : (ResourceTypesSource?.OfType<IResourceType>().FirstOrDefault(t => t.Name == typeName)?.Resources ?? new List<IResource>()).ToArray();

            drawing = true;
            rows.Clear();
            var panel = new StackPanel();
            foreach (var resource in resources)
            {
                var row = new ListBox { MinHeight = 24, Tag = resource };
                foreach (var appointment in appointments.Where(a => resource == null || a.Resources.Contains(resource)))
                {
                    var subject = (appointment as Appointment)?.Subject;
                    row.Items.Add(new ListBoxItem { Content = $"{subject} {appointment.Start:g} - {appointment.End:g}", Tag = appointment });
                }

                row.SelectionChanged += OnSelectionChanged;
                row.MouseDoubleClick += OnDoubleClick;
                row.KeyDown += OnKeyDown;
                rows.Add(row);

                var line = new DockPanel();
                if (resource != null)
                {
                    var header = new TextBlock { Text = resource.DisplayName, Width = 150 };
                    DockPanel.SetDock(header, Dock.Left);
                    line.Children.Add(header);
                }

                line.Children.Add(row);
                panel.Children.Add(line);
            }

            Content = new ScrollViewer { Content = panel };
            drawing = false;
            ShowSelection();
        }

        private void ShowSelection()
        {
            drawing = true;
            foreach (var row in rows)
            {
                row.SelectedItem = row.Items.OfType<ListBoxItem>().FirstOrDefault(i => Equals(i.Tag, SelectedAppointment));
            }

            drawing = false;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!drawing && ((ListBox)sender).SelectedItem is ListBoxItem item)
            {
                SelectedAppointment = item.Tag;
            }
        }

        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var row = (ListBox)sender;
            if (ItemsControl.ContainerFromElement(row, e.OriginalSource as DependencyObject) is ListBoxItem item)
            {
                AppointmentEditing?.Invoke(this, new AppointmentEditingEventArgs((IAppointment)item.Tag));
                ShowDialog?.Invoke(this, new ShowDialogEventArgs(new AppointmentDialogViewModel()));
                return;
            }

            var start = CurrentDate.Date + (ViewDefinitions.FirstOrDefault()?.DayStartTime ?? TimeSpan.Zero);
            var appointment = new Appointment { Start = start, End = start.AddHours(1) };
            if (row.Tag is IResource resource)
            {
                appointment.Resources.Add(resource);
            }

            // Only the event is raised here. Unlike the real control, no edit dialog opens, and
            // the new appointment is never added to AppointmentsSource, even when the event is not
            // cancelled.
            AppointmentCreating?.Invoke(this, new AppointmentCreatingEventArgs(appointment));
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete || !(SelectedAppointment is IAppointment appointment))
            {
                return;
            }

            var confirm = new ShowDialogEventArgs(new ConfirmDialogViewModel(new[] { appointment }));
            ShowDialog?.Invoke(this, confirm);
            if (!confirm.Cancel)
            {
                // When this event is not cancelled, the stub leaves the appointment in
                // AppointmentsSource, while the real control removes it.
                AppointmentDeleting?.Invoke(this, new AppointmentDeletingEventArgs());
            }
        }
    }

    /// <summary>
    /// A span of time from Start to End.
    /// </summary>
    public class DateSpan
    {
        public DateSpan(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }
        public DateTime End { get; }
    }

    /// <summary>
    /// A way of showing the schedule; DayStartTime and DayEndTime bound the hours shown each day.
    /// </summary>
    public abstract class ViewDefinitionBase
    {
        public TimeSpan DayStartTime { get; set; }
        public TimeSpan DayEndTime { get; set; } = TimeSpan.FromDays(1);
    }

    public class TimelineViewDefinition : ViewDefinitionBase
    {
    }

    public interface IAppointment
    {
        DateTime Start { get; set; }
        DateTime End { get; set; }
        IList<IResource> Resources { get; }
    }

    public class Appointment : IAppointment
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public bool IsAllDayEvent { get; set; }
        public Category Category { get; set; }
        public IList<IResource> Resources { get; } = new ObservableCollection<IResource>();
    }

    public class Category
    {
        public string CategoryName { get; set; }
        public string DisplayName { get; set; }
    }

    public interface IResource
    {
        string ResourceName { get; set; }
        string DisplayName { get; set; }
    }

    public class Resource : IResource
    {
        public string ResourceName { get; set; }
        public string DisplayName { get; set; }
    }

    public interface IResourceType
    {
        string Name { get; }
        IList<IResource> Resources { get; }
    }

    public class ResourceType : IResourceType
    {
        public ResourceType(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public IList<IResource> Resources { get; } = new ObservableCollection<IResource>();
    }

    /// <summary>
    /// The group descriptions of a schedule view's GroupDescriptionsSource.
    /// </summary>
    public class GroupDescriptionCollection : ObservableCollection<object>
    {
    }

    /// <summary>
    /// Groups the schedule view in a row per resource of the named resource type.
    /// </summary>
    public class ResourceGroupDescription
    {
        public string ResourceType { get; set; }
    }

    public class ShowDialogEventArgs : CancelEventArgs
    {
        public ShowDialogEventArgs(object dialogViewModel)
        {
            DialogViewModel = dialogViewModel;
        }

        public object DialogViewModel { get; }
    }

    public class AppointmentEditingEventArgs : EventArgs
    {
        public AppointmentEditingEventArgs(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; }
    }

    public class AppointmentEditedEventArgs : EventArgs
    {
        public AppointmentEditedEventArgs(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; }
    }

    public class AppointmentCreatingEventArgs : CancelEventArgs
    {
        public AppointmentCreatingEventArgs(IAppointment appointment)
        {
            Appointment = appointment;
        }

        public IAppointment Appointment { get; }
    }

    /// <summary>
    /// This class is empty in the stub, but the real AppointmentDeletingEventArgs carries the
    /// appointment being deleted.
    /// </summary>
    public class AppointmentDeletingEventArgs : CancelEventArgs
    {
    }
}

namespace Telerik.Windows.Controls.ScheduleView
{
    /// <summary>
    /// The dialog that edits an appointment.
    /// </summary>
    public class AppointmentDialogViewModel
    {
    }

    /// <summary>
    /// The dialog that confirms deleting appointments.
    /// </summary>
    public class ConfirmDialogViewModel
    {
        public ConfirmDialogViewModel(IEnumerable<IAppointment> appointments)
        {
            Appointments = new List<IAppointment>(appointments);
        }

        public IList<IAppointment> Appointments { get; }
    }
}
