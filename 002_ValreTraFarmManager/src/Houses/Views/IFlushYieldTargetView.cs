/*
 * Flush yield target view contract: fed categories, pickers, hidden column names and flush yield
 * information to display.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Entities;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    public interface IFlushYieldTargetView : IView
    {
        void SetCategories(List<string> categories);
        void SetPickers(List<PickerData> pickers);

        void Display(FlushYieldInformation flushYieldInformation);

        void SetHiddenColumns(List<string> list);
    }
}
