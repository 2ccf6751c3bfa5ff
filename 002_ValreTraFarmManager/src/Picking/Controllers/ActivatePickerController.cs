/*
 * Lets the user bring deactivated pickers back into use. Start shows the empty view and then asks
 * the dispatcher for deactivated pickers only. When the reply arrives, the list is handed to the
 * view. When the view raises ActivatePicker, the controller dispatches an ActivatePickerRequest
 * and, in the reply callback, publishes PickerActivated on the event aggregator so that other
 * listeners can react.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.Events;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class ActivatePickerController : Controller<IActivatePickerView>
    {
        private readonly IRequestDispatcher dispatcher;
        private readonly IEventAggregator eventAggregator;

        public ActivatePickerController(IRequestDispatcher dispatcher, IEventAggregator eventAggregator)
        {
            this.dispatcher = dispatcher;
            this.eventAggregator = eventAggregator;
        }

        public void Start()
        {
            // The view is shown before the load is dispatched, so it is already up when
            // View.Show(pickers) fills it.
            View.Show();

            LoadDeactivatedPickers();
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();

            // Subscribed here and removed in BeforeViewDestroy, so a recreated view never carries
            // a second handler for the same event.
            View.ActivatePicker += ActivatePicker;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();

            View.ActivatePicker -= ActivatePicker;
        }

        private void ActivatePicker(PickerData picker)
        {
            // The PickerActivated event carries the picker taken from the request, not from the
            // response.
            dispatcher.Execute(new ActivatePickerRequest { Picker = picker }, (req, res, ex) =>
            {
                eventAggregator.Publish(new PickerActivated { Picker = req.Picker });
            });
        }

        private void LoadDeactivatedPickers()
        {
            dispatcher.Execute(new GetPickersRequest { DeactivatedOnly = true }, (req, res, ex) =>
            {
                // A failed load leaves the view as Start showed it, with no list.
                if (ex != null) return;
                SetPickers(res.Pickers);
            });
        }

        private void SetPickers(List<PickerData> pickers)
        {
            // A reply that comes back while IsViewAssigned is false is dropped instead of being
            // pushed into a view that is not there.
            if (IsViewAssigned)
            {
                View.Show(pickers);
            }
        }
    }
}
