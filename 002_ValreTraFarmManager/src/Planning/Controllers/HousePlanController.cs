/*
 * Runs the house plan screen. Start requests the product types and the active houses, then shows
 * the view. The LoadData callback, wired after the view is created and cleared before it is
 * destroyed, fetches estimates and actuals for the range the view picks. Each reply is dropped
 * when the view has gone or the request failed, leaving the screen as it was.
 */
using System;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Planning.Service;
using ValreTra.FarmManager.Planning.Views;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Planning.Controllers
{
    /// <summary>
    /// Shows the houses' estimates next to what was picked, for the range the view asks for.
    /// </summary>
    public class HousePlanController : Controller<IHousePlanView>
    {
        private readonly IRequestDispatcher dispatcher;

        public HousePlanController(IRequestDispatcher dispatcher)
        {
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");

            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// The product types and houses are asked for before the view is shown, so their replies
        /// reach the view before the first load's.
        /// </summary>
        public void Start()
        {
            // The local is used only to show the view. The callbacks read View afresh and check
            // IsViewAssigned first.
            var view = View;

            dispatcher.Execute<GetProductTypesRequest, GetProductTypesResponse>(new GetProductTypesRequest(ProductTypeType.Product), (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                    return;

                View.Setup(res.ProductTypes);
            });

            // Only active houses are requested, so inactive houses get no row to show.
            dispatcher.Execute<GetHousesRequest, GetHousesResponse>(new GetHousesRequest { ActiveOnly = true }, (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                    return;

                View.Setup(res.Houses);
            });

            // The view is shown after both setup requests have been sent.
            view.Show();
        }

        protected override void AfterViewCreate()
        {
            base.AfterViewCreate();
            View.LoadData = LoadData;
        }

        protected override void BeforeViewDestroy()
        {
            base.BeforeViewDestroy();
            // Cleared so the destroyed view cannot trigger further loads.
            View.LoadData = null;
        }

        private void LoadData(DateTime fromDate, DateTime toDate)
        {
            // The estimates and the actuals for the range come back in one reply.
            dispatcher.Execute<GetHouseEstimatesRequest, GetHouseEstimatesResponse>(new GetHouseEstimatesRequest { FromDate = fromDate, ToDate = toDate }, (req, res, ex) =>
            {
                if (!IsViewAssigned || ex != null)
                    return;

                View.Show(res.Estimates, res.Actuals);
            });
        }
    }
}
