/*
 * View model for a screen that lists crop plans and shows the name, detail items and default flag
 * of the chosen plan. Choosing a plan copies those values into the current-plan properties, Add
 * blanks them for a new plan, and Edit passes the chosen plan on. The add, edit and delete work
 * itself is done by whatever the caller assigns to the AddPlan, EditPlan and DeletePlan delegates.
 * Every setter raises a change notification only when the new value differs from the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Caliburn.Micro;
using ValreTra.FarmManager.Planning.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Planning.Views
{
    public class CropPlanSetupViewModel : ViewModelBase, ICropPlanSetupView
    {
        private Data.CropPlan selectedPlan;
        private List<Data.CropPlan> plans;
        private bool canMakeDefault;
        private List<Data.CropPlanDetail> currentPlanItems;
        private string currentPlanName;
        private bool canEdit;

        #region IView Members
        public override string Title => Locale.Current.GetText("CROP_PLAN_SETUP");

        /// <summary>
        /// The shell's content panel is reset before this view model is placed in it.
        /// </summary>
        public void Show()
        {
            base.Show();
            shell.ResetContentPanel();
            shell.ShowInContentPanel(this);
        }

        /// <summary>
        /// Only replaces the plan list; it neither displays the view nor changes the current
        /// selection.
        /// </summary>
        public void Show(List<Data.CropPlan> plans)

        {
            Plans = plans;
        }

        public Action AddPlan { get; set; }
        public Action<Data.CropPlan> EditPlan { get; set; }
        public Action<Data.CropPlan> DeletePlan { get; set; }

        public List<Data.CropPlan> Plans
        {
            get => plans;
            set
            {
                // List equality here is by reference, so passing back the same list instance after
                // changing its contents raises no notification.
                if (Equals(value, plans)) return;
                plans = value;
                NotifyOfPropertyChange(() => Plans);
            }
        }

        public Data.CropPlan SelectedPlan
        {
            get => selectedPlan;
            set
            {
                if (Equals(value, selectedPlan)) return;
                selectedPlan = value;
                NotifyOfPropertyChange(() => SelectedPlan);
                // Setting null leaves the last plan's name, items and flags in place; Add blanks
                // those itself after clearing the selection.
                if (value != null)
                {
                    CurrentPlanName = value.Name;
                    // A plan that is already the default cannot be made default again.
                    CanMakeDefault = !value.IsDefault;
                    CurrentPlanItems = value.Details;
                    CanEdit = true;
                }
            }
        }

        public void Add()
        {
            // The selection is cleared first, and the fields are blanked afterwards because the
            // null branch of SelectedPlan does not blank them. The view therefore shows an empty
            // plan before AddPlan runs.
            SelectedPlan = null;
            CurrentPlanName = string.Empty;
            CanMakeDefault = true;
            CurrentPlanItems = new List<Data.CropPlanDetail>();
            AddPlan?.Invoke();
        }

        public bool CanEdit
        {
            get => canEdit;
            set
            {
                if (value.Equals(canEdit)) return;
                canEdit = value;
                NotifyOfPropertyChange(() => CanEdit);
            }
        }

        public void Edit()
        {
            // Nothing happens when editing is turned off or no plan is selected.
            var planToEdit = selectedPlan;
            if (!CanEdit || planToEdit == null) return;
            EditPlan?.Invoke(planToEdit);
        }

        public string CurrentPlanName
        {
            get => currentPlanName;
            set
            {
                if (value == currentPlanName) return;
                currentPlanName = value;
                NotifyOfPropertyChange(() => CurrentPlanName);
            }
        }

        public bool CanMakeDefault
        {
            get => canMakeDefault;
            set
            {
                if (value.Equals(canMakeDefault)) return;
                canMakeDefault = value;
                NotifyOfPropertyChange(() => CanMakeDefault);
            }
        }

        public List<Data.CropPlanDetail> CurrentPlanItems
        {
            get => currentPlanItems;
            set
            {
                if (Equals(value, currentPlanItems)) return;
                currentPlanItems = value;
                NotifyOfPropertyChange(() => CurrentPlanItems);
            }
        }
        #endregion

    }
}
