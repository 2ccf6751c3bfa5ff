// Stand-in for Telerik UI for WPF (not served by any package registry here): the schedule view, its appointments,
// categories, resources and grouping by resource, and the events of its dialogs and appointments with their arguments. Only the
// members the app uses; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The schedule view. Its visible range is the day of CurrentDate; setting CurrentDate raises
    /// VisibleRangeChanged and runs VisibleRangeChangedCommand with the new range. The sources
    /// and the selected appointment are held for binding, and the dialog and appointment events are declared for the views to
    /// handle; as nothing is drawn, the user raises none of them.
    /// </summary>
    public class RadScheduleView : Control
    {
        public static readonly DependencyProperty CurrentDateProperty =
            DependencyProperty.Register("CurrentDate", typeof(DateTime), typeof(RadScheduleView),
                new FrameworkPropertyMetadata(DateTime.Today, (d, e) => ((RadScheduleView)d).OnVisibleRangeChanged()));

        public static readonly DependencyProperty VisibleRangeChangedCommandProperty =
            DependencyProperty.Register("VisibleRangeChangedCommand", typeof(ICommand), typeof(RadScheduleView));

        public static readonly DependencyProperty AppointmentsSourceProperty =
            DependencyProperty.Register("AppointmentsSource", typeof(IEnumerable), typeof(RadScheduleView));

        public static readonly DependencyProperty ResourceTypesSourceProperty =
            DependencyProperty.Register("ResourceTypesSource", typeof(IEnumerable), typeof(RadScheduleView));

        public static readonly DependencyProperty CategoriesSourceProperty =
            DependencyProperty.Register("CategoriesSource", typeof(IEnumerable), typeof(RadScheduleView));

        public static readonly DependencyProperty GroupDescriptionsSourceProperty =
            DependencyProperty.Register("GroupDescriptionsSource", typeof(IEnumerable), typeof(RadScheduleView));

        public static readonly DependencyProperty SelectedAppointmentProperty =
            DependencyProperty.Register("SelectedAppointment", typeof(object), typeof(RadScheduleView));

        public event EventHandler VisibleRangeChanged;
        public event EventHandler<ShowDialogEventArgs> ShowDialog;
        public event EventHandler<AppointmentCreatingEventArgs> AppointmentCreating;
        public event EventHandler<AppointmentEditingEventArgs> AppointmentEditing;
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

        public DateSpan VisibleRange => new DateSpan(CurrentDate.Date, CurrentDate.Date.AddDays(1));

        private void OnVisibleRangeChanged()
        {
            VisibleRangeChanged?.Invoke(this, EventArgs.Empty);
            VisibleRangeChangedCommand?.Execute(VisibleRange);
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
