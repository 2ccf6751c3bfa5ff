/*
 * Shows a list of pickers and raises ActivatePicker with a single picker.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Picking.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    public interface IActivatePickerView : UI.IView
    {
        void Show(List<PickerData> pickers);
        event Action<PickerData> ActivatePicker;
    }
}
