/*
 * The first Show overload opens the screen with a date and all callbacks; quantityUpdated receives
 * one tuple of date, house, picker, product and device product. The list overloads refresh houses,
 * pickers and products, and SetRecordMode switches mode.
 */
using ValreTra.FarmManager.Picking.Entities;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IRecordPickingView: IView
    {
        void Show(DateTime date, Action<DateTime> selectedDate, Action<PickedHouse> selectHouse, Action<PickedPicker> selectPicker, Action<Tuple<DateTime, PickedHouse, PickedPicker, PickedProduct, PickedDeviceProduct>> quantityUpdated);
        void Show(List<PickedHouse> houses);
        void Show(List<PickedPicker> pickers);
        void Show(List<PickedProduct> products);
        void SetRecordMode();
    }
}
