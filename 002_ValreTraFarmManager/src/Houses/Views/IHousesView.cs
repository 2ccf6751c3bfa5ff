/*
 * Houses view contract that displays a list of houses.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    public interface IHousesView : IView
    {
        void ShowHouses(List<HouseData> houses);
    }
}
