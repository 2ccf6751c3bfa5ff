/*
 * Kiosk for recording picking: the view is filled with employees, houses and products, and
 * EmployeeSelected reports the chosen picker. SaveRecords sends a batch of picked quantities,
 * ShowRecords displays a list of them, and UpdateTime and FinishTime report time changes for a
 * picker, FinishTime with an extra flag.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IPickingKioskView: IView
    {
        void ShowEmployees(List<PickerData> employees);
        void ShowHouses(List<HouseData> houses);
        void ShowProducts(List<ProductData> products);

        Action<PickerData> EmployeeSelected { get; set; }
        Action<List<PickedQuantity>> SaveRecords { get; set; }
        Action<PickerData> UpdateTime { get; set; }
        Action<PickerData,bool> FinishTime { get; set; }
        void ShowRecords(List<PickedQuantity> records);
    }
}
