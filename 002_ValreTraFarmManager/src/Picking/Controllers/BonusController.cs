/*
 * Shows picker bonuses for a chosen date range and sends bonus edits back through the request
 * dispatcher. The view raises ShowDates with a from/to pair, which triggers a
 * GetPickerBonusRequest whose pickers are then shown. UpdateBonus sends one picker's bonus
 * together with the same range.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class BonusController : Controller<IBonusView>
    {
        private readonly IRequestDispatcher dispatcher;

        public BonusController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void Start()
        {
            // The handlers are attached in Start rather than in AfterViewCreate, before Display
            // runs, and are detached in BeforeViewDestroy.
            View.ShowDates += HandleDateSelected;
            View.UpdateBonus += HandleUpdateBonus;
            View.Display();
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.ShowDates -= HandleDateSelected;
            View.UpdateBonus -= HandleUpdateBonus;
        }

        private void HandleUpdateBonus(PickerBonus pickerBonus, DateTime fromDate, DateTime toDate)
        {
            // The callback is empty, so the view gets no result or refresh after an update.
            dispatcher.Execute(new UpdatePickerBonusRequest { Bonus = pickerBonus, FromDate = fromDate, ToDate = toDate },
                (req, res, ex) => { });
        }

        private void HandleDateSelected(DateTime fromDate, DateTime toDate)
        {
            dispatcher.Execute(new GetPickerBonusRequest { FromDate = fromDate, ToDate = toDate }, (req, res, ex) =>
            {
                // Needs both a live view and a non-null response. An exception with a null res
                // falls through here without touching the view.
                if (IsViewAssigned && res != null)
                {
                    View.Show(res.Pickers);
                }
            });
        }
    }
}
