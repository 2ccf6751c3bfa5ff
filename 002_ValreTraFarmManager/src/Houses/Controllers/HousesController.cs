/*
 * Shows the houses view and fills it with the houses returned by a single GetHousesRequest.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Houses.Views;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Controllers
{
    public class HousesController : Controller<IHousesView>
    {
        private readonly IRequestDispatcher dispatcher;


        public HousesController(IRequestDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void Start()
        {
            View.Show();
            LoadHouses();
        }

        private void LoadHouses()
        {
            // The callback hands the response's houses straight to SetHouses, which checks that
            // the view is still assigned.
            dispatcher.Execute<GetHousesRequest, GetHousesResponse>(new GetHousesRequest(), (req, res, ex) =>
                                                                                                {
                                                                                                    SetHouses(res.Houses);
                                                                                                });
        }

        private void SetHouses(List<HouseData> houses)
        {
            if (!IsViewAssigned)
                return;
            View.ShowHouses(houses);
        }
    }
}
