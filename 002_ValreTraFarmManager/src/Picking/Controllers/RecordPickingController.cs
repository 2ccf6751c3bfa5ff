/*
 * Drives a drill-down for recording picked quantities: a date loads the houses picked on it, a
 * house loads its pickers, and a picker loads their picked products. Start puts the view in record
 * mode and shows today's date. Show hands the view the four callbacks and selects the date at
 * once. The date and the selected house are kept in fields because later steps and quantity
 * updates build their requests from them.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Picking.Controllers
{
    public class RecordPickingController : Controller<IRecordPickingView>
    {
        private readonly IRequestDispatcher dispatcher;

        public RecordPickingController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void Start()
        {
            View.SetRecordMode();
            Show(DateTime.Now.Date);
        }

        public void Show(DateTime date)
        {
            View.Show(
                date,
                SelectDate,
                SelectHouse,
                SelectPicker,
                QuantityUpdated
            );

            SelectDate(date);
        }

        private DateTime date;

        /// <summary>
        /// The request uses the stored date rather than the tuple's first item; the reply is not
        /// used.
        /// </summary>
        private void QuantityUpdated(Tuple<DateTime, PickedHouse, PickedPicker, PickedProduct, PickedDeviceProduct> obj)
        {
            dispatcher.Execute<UpdatePickedProductQuantityRequest, UpdatePickedProductQuantityResponse>(
                new UpdatePickedProductQuantityRequest(date, obj.Item2, obj.Item3, obj.Item4, obj.Item5),
                (req, res, ex) =>
                {

                }
            );
        }

        private void SelectDate(DateTime date)
        {
            // Only the date part is kept, so the later house, picker and quantity requests carry
            // no time of day.
            this.date = date.Date;
            dispatcher.Execute<GetPickedHousesRequest, GetPickedHousesResponse>(new GetPickedHousesRequest(date), (req, res, ex) =>
            {
                if (IsViewAssigned && ex == null)
                    View.Show(res.Houses);
            });
        }

        private PickedHouse selectedHouse;

        private void SelectHouse(PickedHouse house)
        {
            // Stored even when null, so a cleared house selection is remembered; no pickers are
            // requested in that case.
            selectedHouse = house;

            if (house == null)
                return;

            dispatcher.Execute<GetPickedPickersRequest, GetPickedPickersResponse>(new GetPickedPickersRequest(date, house.House.Guid), (req, res, ex) =>
            {
                if (IsViewAssigned && ex == null)
                    View.Show(res.Pickers);
            });
        }

        private void SelectPicker(PickedPicker picker)
        {
            if (picker == null)
                return;

            // Uses the house stored by SelectHouse, so a picker is expected to be chosen only
            // after a house.
            dispatcher.Execute<GetPickedProductsRequest, GetPickedProductsResponse>(new GetPickedProductsRequest(
                date,
                selectedHouse.House.Guid,
                picker.Picker.Guid
            ), (req, res, ex) =>
            {
                if (IsViewAssigned && ex == null)
                    View.Show(res.Products);
            });
        }
    }
}
