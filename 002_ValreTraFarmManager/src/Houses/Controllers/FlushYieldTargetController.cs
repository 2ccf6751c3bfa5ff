/*
 * Shows the flush yield target view for one date, cycle, house and flush number. It then sends
 * four separate requests: pickers, the hidden-columns setting, product categories and the flush
 * yield information itself. Nothing orders these requests or their callbacks, so the view must
 * accept pickers, hidden columns, categories and the displayed information in any order. Each
 * callback returns without touching the view when its request failed or the view has been
 * released, so one failed request does not stop the others.
 */
using System;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Houses.Views;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Json;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Shell.Service;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Controllers
{
    public class FlushYieldTargetController : Controller<IFlushYieldTargetView>
    {
        private readonly IRequestDispatcher dispatcher;

        public FlushYieldTargetController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// The parameters arrive as (date, cycle, house, flush), but
        /// GetFlushYieldInformationRequest takes them as (date, house, flush, cycle). Keep that
        /// order when changing either signature, since the two Guids would otherwise be swapped
        /// without any compile error.
        /// </summary>
        public void Start(DateTime date, Guid cycle, Guid house, int flush)
        {
            View.Show();

            dispatcher.Execute<GetPickersRequest, GetPickersResponse>(new GetPickersRequest(), (req, res, ex) =>
                                                                                                   {
                                                                                                       if (!IsViewAssigned || ex != null)
                                                                                                           return;

                                                                                                       View.SetPickers(res.Pickers);
                                                                                                   });

            // The setting holds a JSON array of column names; a blank value skips SetHiddenColumns
            // entirely.
            dispatcher.Execute<GetSettingRequest, GetSettingResponse>(new GetSettingRequest("FlushYieldTarget.HiddenColumns"), (req, res, ex) =>
                                                                                                {
                                                                                                    if (!IsViewAssigned || ex != null)
                                                                                                        return;
                                                                                                    if (!string.IsNullOrWhiteSpace(res.Value))
                                                                                                    {
                                                                                                        View.SetHiddenColumns(JsonSerialization.Deserialize<System.Collections.Generic.List<string>>(res.Value));
                                                                                                    }
                                                                                                });

            dispatcher.Execute<GetProductCategoriesRequest, GetProductCategoriesResponse>(new GetProductCategoriesRequest(), (req, res, ex) =>
                                                                                                 {
                                                                                                     if (!IsViewAssigned || ex != null)
                                                                                                         return;

                                                                                                     View.SetCategories(res.Categories);
                                                                                                 });
                                                                                                    

            // Only this request uses Start's arguments; the other three load lookup data that does
            // not depend on the chosen flush.
            dispatcher.Execute<GetFlushYieldInformationRequest, GetFlushYieldInformationResponse>(new GetFlushYieldInformationRequest(date, house, flush, cycle), (request, response, exception) =>
                                                                                                                                                                                 {
                                                                                                                                                                                     if (!IsViewAssigned || exception != null)
                                                                                                                                                                                         return;
                                                                                                                                                                                     View.Display(response.FlushYieldInformation);
                                                                                                                                                                                 });
        }
    }
}
