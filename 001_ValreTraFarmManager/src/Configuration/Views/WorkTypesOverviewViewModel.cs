/*
 * Lists the work types and turns the user's actions into events for the owning code. Display
 * raises Displayed, whose handler is expected to fill the list through Show(workTypes). Choosing a
 * row raises LoadWorkTypeDetails with that work type, and Add raises AddWorkType. Show empties the
 * content panel before placing this screen in it.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Configuration.Views
{
    /// <summary>
    /// Lists the work types; choosing one opens its editor and Add opens an empty one.
    /// </summary>
    public class WorkTypesOverviewViewModel : ViewModelBase, IWorkTypesOverviewView
    {
        private List<WorkTypeData> workTypes;
        private WorkTypeData selectedWorkType;

        public override string Title => Locale.Current.GetText("CONFIGURATION_WORKTYPES");

        public override void Show()
        {
            base.Show();
            // The content panel is emptied first, so the list is shown in it alone.
            shell.ResetContentPanel();
            shell.ShowInContentPanel(this);
        }

        public void Show(List<WorkTypeData> workTypes)
        {
            // Replaces the whole list rather than merging into it.
            WorkTypes = workTypes;
        }

        /// <summary>
        /// The screen is up once shown, so the list is asked for straight away.
        /// </summary>
        public void Display()
        {
            Displayed?.Invoke();
        }

        public List<WorkTypeData> WorkTypes
        {
            get => workTypes;
            set
            {
                workTypes = value;
                NotifyOfPropertyChange(() => WorkTypes);
            }
        }

        public WorkTypeData SelectedWorkType
        {
            get => selectedWorkType;
            set
            {
                selectedWorkType = value;
                NotifyOfPropertyChange(() => SelectedWorkType);
                // Clearing the selection sets null and raises nothing, while any non-null set,
                // even of the same row, asks for its details again.
                if (value != null)
                {
                    LoadWorkTypeDetails?.Invoke(value);
                }
            }
        }

        public void Add()
        {
            AddWorkType?.Invoke();
        }

        public event Action<WorkTypeData> LoadWorkTypeDetails;

        public event Action AddWorkType;

        public event Action Displayed;
    }
}
