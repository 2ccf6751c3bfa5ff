/*
 * Lets a user pick a date range for quality bonuses and passes requests outward through two
 * events: ShowDates to load bonuses for the range and UpdateBonus to change one picker's bonus
 * over it. Results come back through Show, which replaces the bound list. Display requires level-1
 * authentication before the view appears and then sets both dates to today, which also refreshes
 * both guards.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Views
{
    public class BonusViewModel : ViewModelBase, IBonusView
    {
        private List<PickerBonus> pickerBonuses;
        private DateTime fromDate;
        private DateTime toDate;

        public override string Title => "Quality Bonus";

        public List<PickerBonus> PickerBonuses { get => pickerBonuses; set { pickerBonuses = value;  NotifyOfPropertyChange("PickerBonuses"); } }

        public DateTime FromDate { get => fromDate; set { fromDate = value; NotifyOfPropertyChange("FromDate"); NotifyOfPropertyChange(nameof(CanLoadBonus)); NotifyOfPropertyChange(nameof(CanToggleBonus)); } }
        
        public DateTime ToDate { get => toDate; set { toDate = value;  NotifyOfPropertyChange("ToDate"); NotifyOfPropertyChange(nameof(CanLoadBonus)); NotifyOfPropertyChange(nameof(CanToggleBonus)); } }

        /// <summary>
        /// Compares calendar days only, so a single-day range is valid; toggling a bonus uses the
        /// same rule.
        /// </summary>
        public bool CanLoadBonus => ToDate.Date >= FromDate.Date;

        public void LoadBonus()
        {
            ShowDates?.Invoke(fromDate.Date, toDate.Date);
        }

        public bool CanToggleBonus => CanLoadBonus;

        public void ToggleBonus(PickerBonus bonus)
        {
            DoUpdateBonus(bonus);
        }

        private void DoUpdateBonus(PickerBonus bonus)
        {
            // Passes the stored dates as they are, without taking their date part as LoadBonus
            // does.
            UpdateBonus?.Invoke(bonus, fromDate, toDate);
        }

        public event Action<PickerBonus, DateTime, DateTime> UpdateBonus;

        public void Show(List<PickerBonus> bonus)
        {
            this.PickerBonuses = bonus;
        }

        public void Display()
        {
            var auth = new AuthenticateViewModel();
            auth.ShowLevel1((valid) =>
            {
                if (valid)
                {
                    shell.ResetContentPanel();
                    shell.ShowInContentPanel(this);

                    FromDate = DateTime.Now.Date;
                    ToDate = DateTime.Now.Date;
                }
            }, true);
        }

        public event Action<DateTime, DateTime> ShowDates;
    }
}
