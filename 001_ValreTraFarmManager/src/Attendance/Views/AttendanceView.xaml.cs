/*
 * Code-behind for the attendance schedule. It follows whichever view model is set as DataContext
 * and keeps every schedule view definition's day start and end equal to that model's MinTimeOfDay
 * and MaxTimeOfDay. Schedule dialog and appointment events are forwarded to the model. Navigation
 * to a visible range that ends on or before the model's MinDate is refused.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace ValreTra.FarmManager.Attendance.Views
{
    /// <summary>
    /// Interaction logic for AttendanceView.xaml
    /// </summary>
    public partial class AttendanceView : UserControl
    {
        private AttendanceViewModel vm;

        public AttendanceView ()
        {
            InitializeComponent();
            this.DataContextChanged += AttendanceView_DataContextChanged;
        }

        /// <summary>
        /// The old model is unsubscribed before the new one is subscribed, so a replaced model
        /// stops driving this view. The local vm hides the field until it is stored. Min and max
        /// are applied at once, because change events only report later edits.
        /// </summary>
        private void AttendanceView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            AttendanceViewModel vm = DataContext as AttendanceViewModel;
            if (this.vm != null)
            {
                this.vm.PropertyChanged -= PropertyChanged;
            }
            if (vm != null)
            {
                vm.PropertyChanged += PropertyChanged;
            }

            this.vm = vm;
            SetMinMaxValues();
        }

        private void SetMinMaxValues()
        {
            if (vm == null) return;
            foreach (ViewDefinitionBase viewDefinition in ScheduleView.ViewDefinitions)
            {
                viewDefinition.DayStartTime = vm.MinTimeOfDay;
                viewDefinition.DayEndTime = vm.MaxTimeOfDay;
            }
        }

        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as strings, so renaming those properties would silently
            // stop the updates.
            if (e.PropertyName == "MinTimeOfDay" || e.PropertyName == "MaxTimeOfDay")
            {
                SetMinMaxValues();
            }
        }

        // The schedule view's dialog and appointment events go to the view model's handlers of the
        // same kind.
        private void ScheduleView_OnShowDialog(object sender, ShowDialogEventArgs e) => vm?.ShowDialog(e);

        private void ScheduleView_OnAppointmentCreating(object sender, AppointmentCreatingEventArgs e) => vm?.Create(e);

        private void ScheduleView_OnAppointmentEditing(object sender, AppointmentEditingEventArgs e) => vm?.Edit(e);

        private void ScheduleView_OnAppointmentEdited(object sender, AppointmentEditedEventArgs e) => vm?.Edited(e);

        private void ScheduleView_OnAppointmentDeleting(object sender, AppointmentDeletingEventArgs e) => vm?.Delete(e);

        private void ScheduleViewBase_OnVisibleRangeChanged(object sender, EventArgs e)
        {
            // Reads DataContext directly, and does nothing when no MinDate is set.
            if (!(DataContext is AttendanceViewModel vm) || !vm.MinDate.HasValue) return;
            if (!(sender is RadScheduleView view)) return;
            var range = view.VisibleRange;
            // A range whose start falls on DateTime.MinValue's date is ignored rather than treated
            // as before MinDate.
            if (range.Start.Date != DateTime.MinValue)
            {
                // Navigating to a period wholly before MinDate snaps back to MinDate and tells the
                // user the date is not allowed.
                if (range.End <= vm.MinDate.Value)
                {
                    view.CurrentDate = vm.MinDate.Value;
                    MessageBox.Show("Unable to select date");
                }
            }
        }
    }
}
